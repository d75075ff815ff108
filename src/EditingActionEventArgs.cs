/*
 * Carries an editing action and an optional parameter. Its type depends on the action: a
 * SourceOpenArgs for Open, a boxed Guid for AddEffect and DeleteEffect.
 */
using System;

namespace VirtualCamera
{
    public class EditingActionEventArgs : EventArgs
    {
        #region Properties
        public EditingAction Action
        {
            get;
            set;
        }
        public object Parameter
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// Parameter stays null, which suits actions such as Play, Pause and Stop that need no
        /// argument.
        /// </summary>
        public EditingActionEventArgs(EditingAction action)
        {
            this.Action = action;
        }
        public EditingActionEventArgs(EditingAction action, object parameter)
        {
            this.Action = action;
            this.Parameter = parameter;
        }
    }
}
