using UnityEngine;

namespace DrawHome
{
    /// <summary>
    /// UI of the DrawHome drawer; hidden around a plan screenshot.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        public static UIController Init;
        public GameObject UI;
        private void Awake()
        {
            if (Init == null)
            {
                Init = this;
            }
        }
        public void UISetActive(bool active)
        {
            UI.SetActive(active);
        }
    }
}
