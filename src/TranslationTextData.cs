using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class TranslationTextData : ScriptableObject
{
    /// <summary>
    /// Rows are grouped into named sheets, and each sheet has its own list of rows.
    /// </summary>
    public List<Sheet> sheets = new List<Sheet>();

    [Serializable]
    public class Sheet
    {
        public string name = string.Empty;
        public List<Param> list = new List<Param>();
    }

    [Serializable]
    public class Param
    {
        /// <summary>
        /// ID identifies the row. Each other field holds that row's text in one of fifteen
        /// languages.
        /// </summary>
        public int ID;
        public string JPN;
        public string ENG_US;
        public string FRE;
        public string GER;
        public string ITA;
        public string SPA;
        public string SCH;
        public string TCH;
        public string KOR;
        public string NET;
        public string POR;
        public string RUS;
        public string ENG_GB;
        public string FRE_CA;
        public string SPA419;
    }
}
