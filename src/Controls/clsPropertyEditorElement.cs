/*
 * Provides the abstract base for one row of a property editor. Subclasses report the minimum
 * widths of their label, edit and unit columns and accept column positions, so a containing panel
 * can line the rows up. Copy-and-paste requests that arrive through the interface are forwarded to
 * protected virtual hooks, which by default refuse or do nothing, so each subclass opts in. On a
 * change of selection, fireSelectedEvents notifies listeners and sets or clears the row as the
 * main frame's copy-and-paste target.
 */
using System.Windows.Forms;

namespace SegPlan.Controls {
	/// <summary>
	/// Zusammenfassung für PropertyEditor.
	/// </summary>
	public abstract class clsPropertyEditorElement : System.Windows.Forms.UserControl, Data.ICopyPaste
		{
		#region environment-part

		#region public override methods

		/// <summary>
		/// The panel takes the maximum of each of these widths across all rows before it positions
		/// any column.
		/// </summary>
		public abstract int MinLabelWidth { get;}
		public abstract int MinEditWidth { get;}
		public abstract int MinUnitWidth { get;}
		public abstract Data.clsStdParameter GetParameter();
		public abstract void SetLabelLeft(int nLeft);
		public abstract void SetEditLeft(int nLeft);
		public abstract void SetUnitLeft(int nLeft);
		public abstract void StopUserEntry();
		public abstract void PrepareDelete();
		#endregion 


		#region events

        private PEEditorElementSelectedDelegate _OnSelected;

		public event PEEditorElementSelectedDelegate OnSelected
			{
			// Synchronized locks on the instance, so adding and removing handlers from different
			// threads cannot lose a subscription.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { _OnSelected += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { _OnSelected -= value; }
			}
		
		#endregion
		
		#endregion

		#region ICopyPaste members

		bool Data.ICopyPaste.CanCopy()
		{
			return CanCopy();
		}

		bool Data.ICopyPaste.CanCut()
		{
			return CanCut();
		}

		bool Data.ICopyPaste.CanPaste()
		{
			return CanPaste();
		}

		#endregion

		protected virtual bool CanCopy()
			{
				return false;
			}

			protected virtual bool CanCut()
			{
				return false;
			}

			protected virtual bool CanPaste()
			{
				return false;
			}

		#region Data.ICopyPaste members

		bool Data.ICopyPaste.CanDelete()
			{
				return CanDelete();
			}

		protected virtual bool CanDelete()
			{
				return false;
			}

			void Data.ICopyPaste.Copy()
			{
				Copy();
			}

			protected virtual void Copy()
			{

			}

			void Data.ICopyPaste.Cut()
			{
				Cut();
			}

			protected virtual void Cut()
			{

			}

			void Data.ICopyPaste.Paste()
			{
				Paste();
			}

			protected virtual void Paste()
			{
			}

			void Data.ICopyPaste.Delete()
			{
				Delete();
			}

			protected virtual void Delete()
			{
			}

			#endregion

		#region protected execution methods

		/// <summary>
		/// Passing false sends null both to listeners and to the main frame, so deselection clears
		/// the copy-and-paste target instead of leaving this row registered.
		/// </summary>
		protected void fireSelectedEvents(bool Selected)
			{
			if( _OnSelected != null )
				_OnSelected( Selected ? this : null);

			clsGlobals.MainFrame.SetCopyPasteObject(Selected ? this : null);
			}

		#endregion ;
		
		#region public override methods

		/// <summary>
		/// Empty by default; the panel calls it when the row's parameter reports a change, so a
		/// subclass can refresh what it shows.
		/// </summary>
		public virtual void doUpdateFromParameter()
				{
				}

		#endregion

	}
	}
