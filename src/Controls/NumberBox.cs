/*
 * A TextBox that takes digits only, so its Text can be read with int.Parse. Typed characters, a
 * space and pasted text are refused unless they are all digits; the input method is turned off.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VirtualCamera.Controls
{
    /// <summary>
    /// Number input box.
    /// </summary>
    public class NumberBox : TextBox
    {
        public NumberBox()
        {
            InputMethod.SetIsInputMethodEnabled(this, false);
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(NumberBox_Pasting));
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsDigits(e.Text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The space key reaches a TextBox without a text input event.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void NumberBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetData(DataFormats.UnicodeText) as string;
            if (!IsDigits(text))
            {
                e.CancelCommand();
            }
        }

        private static bool IsDigits(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char c in text)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
