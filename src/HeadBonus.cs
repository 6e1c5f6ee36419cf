/*
 * Stores the unlocked hat names in PlayerPrefs under "Heads" as one string, with '|' after each
 * name. Awake seeds the key from initHeadNameList when it does not exist yet. Start reads whether
 * the current level is already passed. AddBonus appends the reward names only when it is not.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeadBonus : MonoBehaviour
{
    // 帽子名称
    //------------------------------------------
    [Tooltip("初始帽子列表")]
    [SerializeField] private List<string> initHeadNameList;
    //------------------------------------------

    // 帽子名称
    //------------------------------------------
    [Tooltip("奖励列表")]
    [SerializeField] private List<string> headNameList;
    //------------------------------------------

    // 是否已经通关
    //------------------------------------------
    private bool hasPass;
    //------------------------------------------

    private void Awake()
    {
        // InitHead overwrites the key, so it runs here only when no hat list is stored yet.
        if (PlayerPrefs.HasKey("Heads") == false)
        {
            InitHead();
        }
    }

    private void Start()
    {
        CheckHasPass();
    }

    //--------------------------------------
    // 检查是否通关
    //--------------------------------------
    private void CheckHasPass()
    {
        hasPass = LevelManager.GetInstance().Get_levelInformation().Get_hasPass();
    }
    //--------------------------------------

    public void AddBonus()
    {
        if(hasPass)
        {
            Debug.Log("Has pass");
            return;
        }

        // Appends without checking for names already present, so each call adds the rewards again.
        var heads = PlayerPrefs.GetString("Heads") ;
        foreach (var head in headNameList)
        {
            heads += head + '|';
        }
        PlayerPrefs.SetString("Heads", heads);
        Debug.Log("AddBonus:   "+ heads);
    }

    //--------------------------------------
    // 获得奖励
    //--------------------------------------
    public List<string> GetBonus()
    {
        return headNameList;
    }
    //--------------------------------------

    //-------------------------------------
    // 初始化帽子
    //-------------------------------------
    public void InitHead()
    {
        var initHeads = string.Empty;
        foreach (var initHead in initHeadNameList)
        {
            // With names "a" and "b" the stored string is "a|b|"; an empty list stores an empty
            // string.
            initHeads+= initHead + '|';
        }
        PlayerPrefs.SetString("Heads", initHeads);
        Debug.Log("Bonus:  " + initHeads);
    }
    //-------------------------------------
}
