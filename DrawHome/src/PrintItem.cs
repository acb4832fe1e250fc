/*
 * Keeps a quantity field at one or more, stepping it with add and minus buttons and turning minus
 * off whenever the count reaches one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class PrintItem : MonoBehaviour
{
    public InputField NumberInputField;
    public Button MinusBtn;
    public void NumberChange(Button Btn)
    {
        int count;
        // Text that does not parse as an integer leaves both the field and the minus button
        // unchanged.
        if (int.TryParse(NumberInputField.text, out count))
        {
            // Picks the step by the pressed button's GameObject name.
            switch (Btn.name)
            {
                case "Add":
                    count++;
                    break;
                case "Minus":
                    if (count > 1)
                    {
                        count--;
                    }
                    break;
            }
            // For example, pressing minus at 2 gives 1, which disables minus.
            MinusBtn.interactable = count > 1;
            NumberInputField.text = count.ToString();
        }
    }
    public void NumberInputFieldEdit(InputField IField)
    {
        // A zero, negative or empty entry resets to one, where minus must be off.
        if (IField.text == "0" || IField.text == string.Empty || IField.text.StartsWith("-"))
        {
            IField.text = "1";
            MinusBtn.interactable = false;
        }
        else
        {
            MinusBtn.interactable = IField.text != "1";
        }
    }
}
