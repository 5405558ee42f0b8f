using System;

namespace Views.Gospel
{
    /// <summary>
    /// One page of a story entry: the term id of its text, and the English text kept as a
    /// fallback when the term has no translation.
    /// </summary>
    [Serializable]
    public class GospelItem
    {
        public string locID;
        public string text;
    }
}
