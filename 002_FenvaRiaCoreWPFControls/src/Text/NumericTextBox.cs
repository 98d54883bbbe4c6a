/*
 * Base text box that keeps its text a well-formed number in the current culture. Keystrokes are
 * filtered and rewritten in OnPreviewTextInput, and a paste is taken only as a whole and only if
 * the derived ValidateValue approves it. Every text change strips spaces and, unless empty text is
 * allowed, turns empty text into 0. Derived classes turn text into a value in UpdateValue, which
 * runs from OnTextChanged while IsTargetToSourceChange is true, and turn the value back into text
 * in UpdateText when focus is lost.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenvaRia.Core.WPF.Controls;

namespace FenvaRia.Core.WPF.Controls.Text
{
    /// <summary>
    /// Base class for numeric text boxes.
    /// </summary>
    public abstract class NumericTextBox : TextBox
    {
        /// <summary>
        /// Set once by the derived constructor; when false, the culture's decimal separator is
        /// rejected as input.
        /// </summary>
        private readonly bool mAcceptDecimals;
        /// <summary>
        /// When false, clearing the text replaces it with 0.
        /// </summary>
        private readonly bool mAcceptEmptyString;
        /// <summary>
        /// Set by a left-button press on the text area and reset by the next OnGotFocus, so that a
        /// click places the caret instead of selecting all.
        /// </summary>
        private bool mGotFocusFromMouse;

        /// <summary>
        /// True only while OnTextChanged is running, so UpdateValue can tell a change typed into
        /// the text from one pushed in from the value.
        /// </summary>
        protected bool IsTargetToSourceChange { get; private set; }

        static NumericTextBox()
        {
            // Gives every derived box empty text and right-aligned numbers by default.
            TextProperty.OverrideMetadata(typeof(NumericTextBox),
                                          new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));
            TextAlignmentProperty.OverrideMetadata(typeof(NumericTextBox),
                                                   new FrameworkPropertyMetadata(TextAlignment.Right, FrameworkPropertyMetadataOptions.None));
        }

        protected NumericTextBox(bool acceptDecimals, bool acceptEmptyString)
        {
            mAcceptDecimals = acceptDecimals;
            mAcceptEmptyString = acceptEmptyString;

            // The pasting handler exists only while the box is loaded, so a box removed from the
            // tree no longer handles pastes.
            this.Loaded += (o, e) => DataObject.AddPastingHandler(this, OnTextPasted);
            this.Unloaded += (o, e) => DataObject.RemovePastingHandler(this, OnTextPasted);
        }

        private void OnTextPasted(object sender, DataObjectPastingEventArgs e)
        {
            // Non-string clipboard data gives null here, and ValidateValue receives it as is.
            var requestedText = e.DataObject.GetData(typeof(string)) as string;
            // A valid paste replaces the whole text rather than inserting at the caret. The
            // default paste is cancelled either way, so an invalid paste changes nothing.
            if (ValidateValue(requestedText))
            {
                Text = requestedText;
            }

            e.CancelCommand();
            e.Handled = true;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            IsTargetToSourceChange = true;

            base.OnTextChanged(e);
            // Assigning Text below re-enters this method, and the nested call does the empty check
            // and UpdateValue and resets the flag, so the outer call just returns. Example: "1 2"
            // with caret 3 becomes "12" with caret 2.
            int spaceChars = Text.Count(c => c == ' ');
            if (spaceChars > 0)
            {
                int caretIndex = CaretIndex - spaceChars;
                caretIndex = (caretIndex < 0 ? 0 : caretIndex);

                Text = Text.Replace(" ", "");
                CaretIndex = (caretIndex < Text.Length ? caretIndex : Text.Length);
                return;
            }

            // The replacement "0" is selected so that the next digit typed overwrites it.
            if (Text.Length == 0 && !mAcceptEmptyString)
            {
                Text = "0";
                CaretIndex = 1;
                SelectAll();
            }

            UpdateValue();

            IsTargetToSourceChange = false;
        }

        /// <summary>
        /// Rewrites the text itself for every accepted key and marks the input handled, so the
        /// default insertion never runs; rejected keys are swallowed.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            bool validChar = IsCharValid(e.Text);
            e.Handled = !validChar;
            if (!validChar)
                return;

            int caretIndex = CaretIndex;
            string text = Text;

            bool noOperations = false;

            int newSelectionLength = 0;

            // A selection is deleted before inserting, except when the sign is toggled on a
            // selection that does not contain it, which keeps the selected digits.
            if (SelectionLength > 0)
            {
                if (e.Text != NumberFormatInfo.CurrentInfo.NegativeSign || SelectedText.Contains(NumberFormatInfo.CurrentInfo.NegativeSign))
                {
                    text = text.Substring(0, SelectionStart) + text.Substring(SelectionStart + SelectionLength);
                    caretIndex = SelectionStart;
                }
            }

            // Only one separator may exist, so any earlier one is removed and the new one goes at
            // the caret. Example: "1.25" with the caret at the end gives "125", then "125.0" with
            // the 0 selected.
            if (e.Text == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
            {
                while (true)
                {
                    var separatorIndex = text.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, StringComparison.Ordinal);
                    if (separatorIndex == -1)
                        break;

                    text = text.Substring(0, separatorIndex) + text.Substring(separatorIndex + 1);
                    if (caretIndex > separatorIndex)
                        caretIndex--;
                }

                // A separator typed at the start, or right after the sign, gets a leading 0, so
                // "5" with caret 0 becomes "0.5".
                if (caretIndex == 0)
                {
                    text = "0" + text;
                    caretIndex++;
                }
                else if (caretIndex == 1)
                {
                    if (text[0].ToString() == NumberFormatInfo.CurrentInfo.NegativeSign)
                    {
                        text = NumberFormatInfo.CurrentInfo.NegativeSign + "0" + text.Substring(1);
                        caretIndex++;
                    }
                }

                // At the end a trailing 0 is appended and selected together with the separator, so
                // the usual insertion is skipped.
                if (caretIndex == text.Length)
                {
                    newSelectionLength = 1;
                    noOperations = true;
                    text += NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
                    caretIndex++;
                }
            }
            else if (e.Text == NumberFormatInfo.CurrentInfo.NegativeSign)
            {
                // The sign toggles wherever the caret is: "12" becomes "-12" and "-12" becomes
                // "12", and the caret shifts by one to stay on the same digit.
                noOperations = true;

                int caretShift;

                if (text.Contains(NumberFormatInfo.CurrentInfo.NegativeSign))
                {
                    text = text.Replace(NumberFormatInfo.CurrentInfo.NegativeSign, string.Empty);
                    caretShift = -1;
                }
                else
                {
                    text = NumberFormatInfo.CurrentInfo.NegativeSign + text;
                    caretShift = 1;
                }

                caretIndex += caretShift;

                if (SelectionLength != 0)
                    newSelectionLength = SelectionLength;
            }

            // Ordinary digits are inserted at the caret, which then advances one position.
            if (!noOperations)
            {
                text = text.Substring(0, caretIndex) + e.Text + (caretIndex < text.Length ? text.Substring(caretIndex) : string.Empty);
                caretIndex++;
            }

            // Leading zeros are dropped unless the separator follows them, so typing 7 after "0"
            // gives "07" and then "7" with caret 1.
            while (text.Length > 1 && text[0] == '0' && string.Empty + text[1] != NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
            {
                text = text.Substring(1);
                if (caretIndex > 0)
                    caretIndex--;
            }

            // The same rule applies after a sign: "-0" plus 5 becomes "-05", then "-5".
            while (text.Length > 2 &&
                   string.Empty + text[0] == NumberFormatInfo.CurrentInfo.NegativeSign && text[1] == '0' &&
                   string.Empty + text[2] != NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
            {
                text = NumberFormatInfo.CurrentInfo.NegativeSign + text.Substring(2);
                if (caretIndex > 1)
                    caretIndex--;
            }

            // The sign toggle can push the caret to -1 or past the end, so both values are held
            // within the text.
            caretIndex = Clamp(caretIndex, 0, text.Length);
            newSelectionLength = Clamp(newSelectionLength, 0, text.Length);

            Text = text;
            CaretIndex = caretIndex;
            SelectionStart = caretIndex;
            SelectionLength = newSelectionLength;
            e.Handled = true;
        }

        /// <summary>
        /// Limits value to the range from min to max; for example, Clamp(-1, 0, 3) gives 0 and
        /// Clamp(5, 0, 3) gives 3.
        /// </summary>
        private static int Clamp(int value, int min, int max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        /// <summary>
        /// Accepts the negative sign, the decimal separator only when decimals are allowed, or text
        /// made entirely of digits as Char.IsDigit defines them.
        /// </summary>
        private bool IsCharValid(string text)
        {
            return
                text == NumberFormatInfo.CurrentInfo.NegativeSign ||
                (mAcceptDecimals && text == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) ||
                text.All(c => Char.IsDigit(c));
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Lets the derived class rewrite the text from its value once editing ends.
            UpdateText();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Keyboard focus selects all, so typing replaces the whole number.
            if (!mGotFocusFromMouse)
                SelectAll();

            mGotFocusFromMouse = false;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Matches the inner element by its type name, so a press elsewhere on the box leaves
            // the flag unset and focus still selects all.
            if (e.OriginalSource.GetType().Name == "TextBoxView")
            {
                mGotFocusFromMouse = true;
            }
        }

        /// <summary>
        /// Decides whether pasted text may replace the current text.
        /// </summary>
        protected abstract bool ValidateValue(string text);

        protected abstract void UpdateValue();

        protected abstract void UpdateText();
    }
}
