/*
 * Sets the font size of the label on this object from the current language's settings for the
 * chosen Style. The language data is held in a static field shared by all instances.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class LabelInfoScript : MonoBehaviour
{
    public LabelStyle Style;
    private UILabel m_Label;
    /// <summary>
    /// Static, so every label shares a single lookup result.
    /// </summary>
    private static LanguageDataContainer m_LanguageInfo;

    private void Start()
    {
        UpdateLabel();
    }

    public void UpdateLabel()
    {
        if (m_Label == null)
        {
            m_Label = GetComponent<UILabel>();
            if (m_Label == null)
            {
                return;
            }
        }

        // In the editor outside play mode, the container is loaded from Resources on every call,
        // so a change of language shows up right away. At runtime the data is looked up once and
        // then reused by all labels.
        if (Application.isEditor && !Application.isPlaying)
        {
            var LanguageContainer = Resources.Load<LanguagesDataContainer>(LanguagesData.ContainerAssetName);
            m_LanguageInfo = LanguageContainer.GetLanguageInfo(Translator.Language);
        }
        else if (m_LanguageInfo == null)
        {
            m_LanguageInfo = StaticData.Instance.LanguagesData.Container.GetLanguageInfo(Translator.Language);
        }
        // If no data exists for the current language, the font size is left unchanged.
        if (m_LanguageInfo == null)
        {
            return;
        }
        var labelTypeData = m_LanguageInfo.GetLabelData(Style);
        m_Label.fontSize = labelTypeData.FontSize;
    }
}
