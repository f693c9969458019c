using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts written in code, by key, in English and Spanish; the device's language picks
/// the table.
/// </summary>
public static class LocalizationText
{
    private static readonly Dictionary<string, string> m_english = new Dictionary<string, string>
    {
        { "BTN_PLAY",           "PLAY" },
        { "BTN_OPEN",           "OPEN" },
        { "BTN_UNLOCK",         "UNLOCK" },
        { "BTN_ACCEPT",         "ACCEPT" },
        { "BTN_CANCEL",         "CANCEL" },
        { "TXT_LEVEL",          "Level" },
        { "TXT_MAX_LEVEL",      "Max. Level" },
        { "TXT_RANKING_COINS",  "FORTUNE" },
        { "TXT_RANKING_WINS",   "VICTORIES" },
        { "TXT_NO_CONNECTION",  "Check your Internet connection and try again" },
    };

    private static readonly Dictionary<string, string> m_spanish = new Dictionary<string, string>
    {
        { "BTN_PLAY",           "JUGAR" },
        { "BTN_OPEN",           "ABRIR" },
        { "BTN_UNLOCK",         "DESBLOQUEAR" },
        { "BTN_ACCEPT",         "ACEPTAR" },
        { "BTN_CANCEL",         "CANCELAR" },
        { "TXT_LEVEL",          "Nivel" },
        { "TXT_MAX_LEVEL",      "Nivel Máx." },
        { "TXT_RANKING_COINS",  "FORTUNA" },
        { "TXT_RANKING_WINS",   "VICTORIAS" },
        { "TXT_NO_CONNECTION",  "Verifica tu conexión a Internet e intenta de nuevo" },
    };

    /// <summary>
    /// The key's text in the device's language (Spanish, else English); a key missing there falls
    /// back to English, and an unknown key is returned as it is.
    /// </summary>
    public static string GetText(string key)
    {
        string text;
        if (Application.systemLanguage == SystemLanguage.Spanish && m_spanish.TryGetValue(key, out text))
        {
            return text;
        }
        if (m_english.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
