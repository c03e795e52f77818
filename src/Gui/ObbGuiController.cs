/*
 * Minimal controller subclass whose Instance getter lazily finds it in the scene and stores it in
 * the shared base field.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Gui
{
    public class ObbGuiController : BaseGuiController
    {
        #region Properties and Indexators

        public static ObbGuiController Instance
        {
            get { return (ObbGuiController)(_instance ?? (_instance = Object.FindObjectOfType<ObbGuiController>())); }
        }
        
        #endregion
    }
}
