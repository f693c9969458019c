/*
 * Fills each listed Text with the localized string for its key, on Start and whenever called
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BWLocalizationByCode : MonoBehaviour
{
    [System.Serializable]
    class LocalizationText_smodel
    {
        public Text text;
        public string key;
    }

    [SerializeField]
    List<LocalizationText_smodel> m_textLocalization = null;

    void Start()
    {
        SetAllTextLocalizacion();
    }

    public void SetAllTextLocalizacion()
    {
        // Expects the inspector list and every Text in it to be assigned; the count is read once
        // before the loop.
        for (int i = 0, n = m_textLocalization.Count; i < n; i++)
        {
            m_textLocalization[i].text.text = LocalizationText.GetText(m_textLocalization[i].key);
        }
    }
}
