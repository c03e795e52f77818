/*
 * Makes this object the selected one among its siblings: its SelectedGroup is shown and every
 * sibling's SelectedGroup is hidden.
 */
using UnityEngine;

public class RadioGroupScript : MonoBehaviour
{
    public GameObject SelectedGroup;

    private void SetSelection(bool value)
    {
        SelectedGroup.SetActive(value);
    }

    public void Select()
    {
        // Iterates over all children of the parent, including this object. Every child must carry
        // a RadioGroupScript, because the GetComponent result is used without a null check.
        foreach (var item in transform.parent)
        {
            var child = (Transform) item;
            var script = child.GetComponent<RadioGroupScript>();
            script.SetSelection(script == this);
        }
    }
}
