// Stand-in for the Xceed DockingWindows library, written from DesignMate's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Xceed.DockingWindows
{
	/// <summary>
	/// The real library's licensing is not rebuilt; the key is only kept.
	/// </summary>
	public static class Licenser
	{
		public static string LicenseKey { get; set; }
	}

	public enum RenderStyle
	{
		VisualStudio2005
	}

	public class CaptionAppearance
	{
		public Color InactiveBackColor { get; set; } = SystemColors.InactiveCaption;
	}

	public class ToolWindowCollection : Collection<ToolWindow>
	{
		private readonly DockLayoutManager _owner;

		internal ToolWindowCollection(DockLayoutManager owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, ToolWindow item)
		{
			base.InsertItem(index, item);
			item._manager = _owner;
			item.UpdateCaption();
		}
	}

	/// <summary>
	/// Docks its tool windows at the edges of the dock host (the host form unless another control
	/// is given), inside the controls already docked there and outside any Fill control (the MDI
	/// client). Windows are laid out in the order they were docked.
	/// </summary>
	public class DockLayoutManager
	{
		private readonly Control _dockHost;
		private readonly ToolWindowCollection _toolWindows;
		private readonly CaptionAppearance _captionAppearance = new CaptionAppearance();
		private int _suspendCount;
		private readonly List<ToolWindow> _dockOrder = new List<ToolWindow>();

		public DockLayoutManager(Form host, Control dockHost)
		{
			_dockHost = dockHost ?? host;
			_toolWindows = new ToolWindowCollection(this);
		}

		public ToolWindowCollection ToolWindows
		{
			get { return _toolWindows; }
		}

		public RenderStyle Style { get; set; }

		public CaptionAppearance CaptionAppearance
		{
			get { return _captionAppearance; }
		}

		public bool AllowAutoHide { get; set; }

		public void SuspendLayout()
		{
			_suspendCount++;
		}

		public void ResumeLayout()
		{
			if (_suspendCount > 0 && --_suspendCount == 0)
			{
				Arrange();
			}
		}

		internal void Dock(ToolWindow window, DockPosition position)
		{
			if (window._splitter == null)
			{
				window._splitter = new Splitter();
			}
			DockStyle style = position == DockPosition.Left ? DockStyle.Left
				: position == DockPosition.Right ? DockStyle.Right : DockStyle.Bottom;
			window._position = position;
			window.Dock = style;
			window._splitter.Dock = style;
			window._splitter.Visible = window.ToolWindowVisible;
			if (window.Parent != _dockHost)
			{
				_dockHost.Controls.Add(window);
				_dockHost.Controls.Add(window._splitter);
			}
			_dockOrder.Remove(window);
			_dockOrder.Add(window);
			if (_suspendCount == 0)
			{
				Arrange();
			}
		}

		/// <summary>
		/// WinForms docks children from the back of the z-order to the front, so each window and
		/// then its splitter is brought to the front in docking order, and Fill controls last.
		/// </summary>
		private void Arrange()
		{
			_dockHost.SuspendLayout();
			foreach (ToolWindow window in _dockOrder)
			{
				window.BringToFront();
				window._splitter.BringToFront();
			}
			Control[] controls = new Control[_dockHost.Controls.Count];
			_dockHost.Controls.CopyTo(controls, 0);
			foreach (Control control in controls)
			{
				if (control.Dock == DockStyle.Fill)
				{
					control.BringToFront();
				}
			}
			_dockHost.ResumeLayout(true);
		}

		public void SaveLayout(Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.CloseOutput = false;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement("DockLayout");
				foreach (ToolWindow window in _dockOrder)
				{
					DockPosition position = window._position;
					writer.WriteStartElement("ToolWindow");
					writer.WriteAttributeString("Key", window.Key);
					writer.WriteAttributeString("Position", position.ToString());
					writer.WriteAttributeString("State", window.State.ToString());
					writer.WriteAttributeString("Visible", window.ToolWindowVisible.ToString());
					writer.WriteAttributeString("Width", window.Width.ToString());
					writer.WriteAttributeString("Height", window.Height.ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		public void LoadLayout(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			SuspendLayout();
			foreach (XmlElement node in doc.DocumentElement.SelectNodes("ToolWindow"))
			{
				ToolWindow window = null;
				foreach (ToolWindow candidate in _toolWindows)
				{
					if (candidate.Key == node.GetAttribute("Key"))
					{
						window = candidate;
					}
				}
				if (window == null)
				{
					continue;
				}
				window.State = (ToolWindowState)Enum.Parse(typeof(ToolWindowState), node.GetAttribute("State"));
				window.Size = new Size(int.Parse(node.GetAttribute("Width")), int.Parse(node.GetAttribute("Height")));
				Dock(window, (DockPosition)Enum.Parse(typeof(DockPosition), node.GetAttribute("Position")));
				window.ToolWindowVisible = bool.Parse(node.GetAttribute("Visible"));
			}
			ResumeLayout();
		}
	}
}
