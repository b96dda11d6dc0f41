/*
 * Serializable localization table in which each item maps a key to its Korean, English and
 * Japanese text.
 */
using System;

[Serializable]
public class LocalizationData 
{
    public LocalizationItem[] items_;
}

[Serializable]
public class LocalizationItem
{
    public string key_      = string.Empty;
    public string korea_    = string.Empty;
    public string english_  = string.Empty;
    public string japan_    = string.Empty;
}
