/*
 * Carries a dialog's outcome: whether it was committed, and the text box contents.
 */
namespace TORVOTEC.DAL
{
    public class ModalResult
    {
        public string TextBoxValue { get; set; } = string.Empty;

        public ModalResult(bool commited, string textBoxValue)
        {
            Commited = commited;
            TextBoxValue = textBoxValue;
        }

        public bool Commited { get; set; }
    }
}
