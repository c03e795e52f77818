/*
 * Sets the sibling UILabel's text to the current translation of Key each time Localize is called.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LocalizeLabel : MonoBehaviour
{
    public string Key;

    public void Localize()
    {
        GetComponent<UILabel>().text = Translator.Get(Key);
    }
}
