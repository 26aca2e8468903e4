using UnityEngine;
using TMPro;

namespace LORNEREX
{
    /// <summary>
    /// A save or load slot: the slot's screenshot through EditIconObj, with its name, comment and
    /// last save time. An empty slot shows the no-data picture and its empty mark instead of the
    /// texts.
    /// </summary>
    public class SaveIconObj : EditIconObj
    {
        [SerializeField] private TextMeshProUGUI nameTxt = null;

        [SerializeField] private TextMeshProUGUI commentTxt = null;

        [SerializeField] private TextMeshProUGUI timeTxt = null;

        [SerializeField] private GameObject emptyObj = null;

        /// <summary>
        /// The format of the time shown, e.g. "2024/03/09 18:05".
        /// </summary>
        private const string TimeFormat = "yyyy/MM/dd HH:mm";

        public void SetData(EditSaveData data)
        {
            if (data == null)
            {
                return;
            }

            // The picture is the slot's screenshot, or the no-data sprite LoadHeader set.
            SetData(data.iconData);

            emptyObj?.SetActive(data.isEmpty);

            nameTxt?.SetText(data.isEmpty ? "" : data.name);
            commentTxt?.SetText(data.isEmpty ? "" : data.comment);
            timeTxt?.SetText(data.isEmpty ? "" : data.updateTime.Value.ToString(TimeFormat));
        }
    }
}
