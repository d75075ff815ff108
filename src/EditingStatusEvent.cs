using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    ///   Carries the editing status and an optional parameter
    /// </summary>
    public class EditingStatusEventArgs : System.EventArgs
    {

        #region fields and properties
        public EditingStatus Status { get; set; }
        public object Parameter { get; set; }
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="status"></param>
        public EditingStatusEventArgs(EditingStatus status)
        {
            Status = status;
        }
        /// <summary>
        /// Constructor along with a parameter if available
        /// </summary>
        /// <param name="status"></param>
        /// <param name="parameter"></param>
        public EditingStatusEventArgs(EditingStatus status,
                                      object parameter)
        {
            Status = status;
            Parameter = parameter;
        }

        #endregion //fields and properties
    }

    /// <summary>
    /// Handles Steps communication in Editing
    /// </summary>
    public class EditingStatusEvent : CompositePresentationEvent<EditingStatusEventArgs>
    {
    }
}
