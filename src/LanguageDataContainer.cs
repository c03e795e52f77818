/*
 * Per-language asset mapping label styles to font sizes, with a default entry as fallback.
 */
using System;
using System.Linq;
using UnityEngine;

public class LanguageDataContainer : ScriptableObject
{
    [Serializable]
    public class LabelTypeData
    {
        public LabelStyle Style;

        public int FontSize = 20;
    }

    public LabelTypeData DefaultLabelData;

    public LabelTypeData[] LabelTypeDatas;

    /// <summary>
    /// Returns the first entry whose style matches; a null array or no match returns
    /// DefaultLabelData.
    /// </summary>
    public LabelTypeData GetLabelData(LabelStyle style)
    {
        if (LabelTypeDatas == null)
            return DefaultLabelData;

        var labelTypeData = LabelTypeDatas.FirstOrDefault(data => data.Style == style);

        return labelTypeData ?? DefaultLabelData;
    }
}
