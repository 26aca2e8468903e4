/*
 * On start, fetches the wind data matching the serialized direction and power from the edit-mode
 * UI manager's table and applies its icon data.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;


namespace LORNEREX
{
  public class WindIconObj : EditIconObj
  {
    [SerializeField]
    private DIR windDir;
    [SerializeField]
    private EditWindData.WindPower windPower;

    public EditWindData data;

    void Start()
    {
      Init();
    }


    void Init()
    {
      GetData();
      if (data)
      {
        SetData(data.iconData);
      }
    }

    void GetData()
    {
      if (StageEditModeUIManager.Instance != null && StageEditModeUIManager.Instance)
      {
        // The null-conditional call leaves data null when the table is absent, which Init then
        // skips.
        data =  StageEditModeUIManager.Instance.editWindDataTbl?.GetData(windDir, windPower);
      }
      
    }
  }
}
