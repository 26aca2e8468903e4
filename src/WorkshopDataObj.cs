/*
 * Defines a serializable Steam Workshop stage record and a UI row showing its name, author and
 * star rating; SetData fills the texts and passes the fractional score to SetStars.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Steamworks;
using TMPro;

namespace LORNEREX
{
  [Serializable]
  public class WorkshopData
  {
    [SerializeField]
    public string stageName;
    [SerializeField]
    public string userName;
    [TextArea(1, 6)]
    [SerializeField]
    public string comment;
    [SerializeField]
    public float stars;
    [SerializeField]
    public DateTime createDateTime;
    [SerializeField]
    public DateTime updateDateTime;
    [SerializeField]
    public PublishedFileId_t publishedFileId;
    [SerializeField]
    public string path;
    [SerializeField]
    public uint m_unVotesUp;
    [SerializeField]
    public uint m_unVotesDown;
    [SerializeField]
    public float m_flScore;
    
  }
  public class WorkshopDataObj : MonoBehaviour
  {

    [SerializeField]
    private TextMeshProUGUI stageName;
    [SerializeField]
    private TextMeshProUGUI userName;
    [SerializeField]
    private Image[] starImg;

    public void SetData(WorkshopData data)
    {
      stageName?.SetText(data.stageName);
      userName?.SetText(data.userName);
      SetStars(data.stars);
    }

    /// <summary>
    /// Maps the score to stars in 0.2-wide bands with inclusive upper bounds: 0.5 falls in (0.4,
    /// 0.6] and gives 3, above 0.8 gives 5, zero or negative gives none.
    /// </summary>
    public void SetStars(float stars)
    {
      int starValue = 0;
      if (stars <= 0)
      {
        starValue = 0;
      }
      else if (stars <= 0.2f)
      {
        starValue = 1;
      }
      else if (stars <= 0.4f)
      {
        starValue = 2;
      }
      else if (stars <= 0.6f)
      {
        starValue = 3;
      }
      else if (stars <= 0.8f)
      {
        starValue = 4;
      }
      else
      {
        starValue = 5;
      }

      for (int i = 0; i < starImg.Length; i++)
      {
        // Shows the first starValue images in array order and hides the rest, so images past index
        // 4 always stay hidden.
        starImg[i].enabled = i < starValue;
      }
    }
  }
}
