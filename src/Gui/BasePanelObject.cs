/*
 * Generic base component that stores an initialization parameter object, whose type must derive
 * from BasePanelObjectInitializeParams, in InitParams for subclasses to use.
 */
using UnityEngine;

namespace Gui
{
    public abstract class BasePanelObject<T> : MonoBehaviour where T : BasePanelObjectInitializeParams
    {
        protected T InitParams;

        protected BasePanelObject()
        {
        }

        public virtual void Initialize(T initializeParams)
        {
            InitParams = initializeParams;
        }
    }

    public abstract class BasePanelObjectInitializeParams
    {
        protected BasePanelObjectInitializeParams()
        {
        }
    }
}
