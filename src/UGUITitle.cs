/*
 * At Awake, fills the optional version label from the DispVersion text asset under Resources.
 */
using UnityEngine;
using TMPro;

namespace LORNEREX
{
    public class UGUITitle: MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI versionText;

        void Awake()
        {
            if(versionText)
            {
                TextAsset ta = Resources.Load("DispVersion", typeof(TextAsset)) as TextAsset;
                if (ta)
                {
                    versionText.text = ta.text;
                }
                else
                {
                    // Shown when the DispVersion asset is missing or is not a TextAsset.
                    versionText.text = "version error!!";
                }
            }
        }
    }
}
