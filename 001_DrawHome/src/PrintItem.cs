using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class PrintItem : MonoBehaviour
{
    public InputField NumberInputField;
    public Button MinusBtn;
    public void NumberChange(Button Btn)
    {
        if (NumberInputField.text != string.Empty)
        {
            int index = int.Parse(NumberInputField.text);
            switch (Btn.name)
            {
                case "Add":
                    index++;
                    break;
                case "Minus":
                    // The count never drops below one; a minus press at 1 leaves it unchanged.
                    if (index > 1)
                    {
                        index--;
                    }
                    break;
            }
            // Recomputed after every press, so stepping from 2 down to 1 disables minus.
            MinusBtn.interactable = index > 1;
            NumberInputField.text = index.ToString();
        }
    }
    public void NumberInputFieldEdit(InputField IField)
    {
        // A zero or empty entry resets to one, where minus must be off.
        if (IField.text == "0" || IField.text == string.Empty)
        {
            IField.text = "1";
            MinusBtn.interactable = false;
        }
        else
        {
            MinusBtn.interactable = true;
        }
    }
}
