using SegPlan.Data;
using SegPlan.Document;

namespace SegPlan.Checker
{
    /// <summary>
    /// Bundling for all information needed by 
    /// checker classes
    /// </summary>
    public sealed class clsCheckerData
    {
        /// <summary>
        /// All fields are readonly, so one instance carries a fixed set of inputs. A checker that
        /// is re-initialized with the same instance sees the same root and parameters.
        /// </summary>
        private readonly clsXmlErrorDescs _globalErrors;
        private readonly clsCheckObj _rootObject;
        private readonly clsParams _projectParams;
        private readonly clsParams _projectDescription;
        private readonly clsCheckerConfigData _checkerConfigData;
        private readonly clsProjectData _projectData;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="newGlobalErrrors"></param>
        /// <param name="newRootObject"></param>
        /// <param name="newProjectDescription"></param>
        /// <param name="newProjectParams"></param>
        public clsCheckerData(clsXmlErrorDescs newGlobalErrrors, clsCheckObj newRootObject, clsParams newProjectDescription, clsParams newProjectParams, clsCheckerConfigData newCheckerConfigData, clsProjectData newProjectData)
        {
            _globalErrors = newGlobalErrrors;
            _rootObject = newRootObject;
            _projectParams = newProjectParams;
            _projectDescription = newProjectDescription;
            _checkerConfigData = newCheckerConfigData;
            _projectData = newProjectData;
        }

        /// <summary>
        /// returns global errors
        /// </summary>
        public clsXmlErrorDescs GlobalErrors
        {
            get { return _globalErrors; }
        }

        /// <summary>
        /// returns root object
        /// </summary>
        public clsCheckObj RootObject
        {
            get { return _rootObject; }
        }

        /// <summary>
        /// returns project params
        /// </summary>
        public clsParams ProjectParams
        {
            get { return _projectParams; }
        }

        /// <summary>
        /// returns project description
        /// </summary>
        public clsParams ProjectDescription
        {
            get { return _projectDescription; }
        }

        /// <summary>
        /// returns check configuration
        /// </summary>
        public clsCheckerConfigData CheckerConfigData
        {
            get { return _checkerConfigData; }
        }

        /// <summary>
        /// returns the checked project, whose segment tells the wired connectors
        /// </summary>
        public clsProjectData ProjectData
        {
            get { return _projectData; }
        }
    }
}
