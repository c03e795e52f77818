/*
 * Forwards CaseOpen and CaseMoveEnd calls to static actions, shared by every instance, so
 * listeners need no reference to the component; unset actions are skipped.
 */
using System;
using UnityEngine;

namespace Gui.Mono
{
    public class CaseEventCatcher : MonoBehaviour
    {
        public static Action CaseOpenAction;
        public static Action CaseMoveEndAction;

        public void CaseOpen()
        {
            if(CaseOpenAction != null) CaseOpenAction();
        }

        public void CaseMoveEnd()
        {
            if(CaseMoveEndAction != null) CaseMoveEndAction();
        }
    }
}
