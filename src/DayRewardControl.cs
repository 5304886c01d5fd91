/*
 * Sets up one daily reward slot whose GameObject name is its day index, then switches which of its
 * three child objects is visible for the slot's state. Awake reads the reward table from
 * GameDataManager, so that instance must already hold dailyReward with an entry for this index.
 */
using UnityEngine.UI;
using UnityEngine;

public class DayRewardControl : MonoBehaviour
{
    private GameObject collectBtn; //可以领取
    private GameObject collectedTag; //已经领取
    private GameObject collectBtn1; //今天可以领取

    public Sprite[] imgs;
    void Awake()
    {
    
        // The object's name must parse as an integer, or int.Parse throws.
        var index = int.Parse(gameObject.name);
        //设置图片
        Image img = transform.Find("Image").GetComponent<Image>();
        Text text = transform.Find("Text").GetComponent<Text>();
        DailyRewardType awards = GameDataManager.instance.dailyReward[index];       
        // Day 7 shows the second sprite and the chest text instead of a coin amount.
        if(index == 7)
        {
            img.sprite = imgs[1];
            text.text = "Collect all 6 Days\nto open the amazing\nMystery Chest!";
        }
       else
        {
            img.sprite = imgs[0];
            text.text = awards.num1 + " Coins"; ;
        }
    }

    //0-已领取 1-未领取 2-今日可以领取
    public void Show(int type)
    {
        // The three children are looked up by name on first use and cached.
        if (collectBtn == null)
        {
            collectBtn = transform.Find("Button").gameObject;
        }
        if (collectedTag == null)
        {
            collectedTag = transform.Find("Collected").gameObject;
        }
        if (collectBtn1 == null)
        {
            collectBtn1 = transform.Find("Button1").gameObject;
        }
        // Any type other than 0, 1 or 2 leaves all three objects as they were.
        switch (type)
        {
            case 0:
                collectBtn.SetActive (false);
                collectedTag.SetActive (true);
                collectBtn1.SetActive (false);
                break;
            case 1:
				collectBtn.SetActive(true);
                collectedTag.SetActive(false);
                collectBtn1.SetActive (false);
                break;
            case 2:
                collectBtn.SetActive (false);
                collectedTag.SetActive (false);
                collectBtn1.SetActive (true);
                break;
        }
    }
}
