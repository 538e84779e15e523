using System.Collections.Generic;
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class UIController : MonoBehaviour
    {
        private static readonly List<UIPage> pages = new List<UIPage>();

        public static void RegisterPage(UIPage page)
        {
            if (!pages.Contains(page)) pages.Add(page);
        }

        public static void UnregisterPage(UIPage page)
        {
            pages.Remove(page);
        }

        /// <summary>
        /// Shows the page of type T and hides the others.
        /// </summary>
        public static void ShowPage<T>() where T : UIPage
        {
            foreach (UIPage page in pages)
            {
                page.gameObject.SetActive(page is T);
            }
        }
    }

    public abstract class UIPage : MonoBehaviour
    {
        protected virtual void Awake()
        {
            UIController.RegisterPage(this);
        }

        protected virtual void OnDestroy()
        {
            UIController.UnregisterPage(this);
        }
    }
}
