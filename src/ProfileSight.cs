/*
 * Fills a sight stat panel for the ProfileWindow's CData.sight level. It shows the localized item
 * name, and aim speed and zoom to one decimal place, each with a progress bar scaled to its own
 * maximum.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ProfileSight : MonoBehaviour
{
	private void Start()
	{
		this.Init();
	}

	private void Update()
	{
	}

	private void Init()
	{
		// Runs only once from Start, so later changes to CData are not shown.
		this.levelData = GameData.GetInstance().SightLevelDic[this.pWindow.CData.sight];
		this.equipName.text = LocalizationManager.GetTermTranslation(GameData.GetInstance().ItemData[this.levelData.cate_id].name);
		this.attr1Value.text = string.Format("{0:F1}", this.levelData.aim_speed_show);
		this.attr2Value.text = string.Format("{0:F1}", this.levelData.zoom_show);
		// Aim speed is divided by 150 and zoom by 110. Example: zoom 55 gives a fill of 0.5.
		this.progressBar1.fillAmount = (float)this.levelData.aim_speed_show / 150f;
		this.progressBar2.fillAmount = (float)this.levelData.zoom_show / 110f;
	}

	[SerializeField]
	private Text equipName;

	[SerializeField]
	private Text attr1Value;

	[SerializeField]
	private Text attr2Value;

	[SerializeField]
	private Image progressBar1;

	[SerializeField]
	private Image progressBar2;

	[SerializeField]
	private ProfileWindow pWindow;

	private SightLevel levelData;
}
