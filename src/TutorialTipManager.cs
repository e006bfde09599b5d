/*
 * Stores tower, level, skill and shop-level id arrays in a TutorialTip asset referenced by
 * TutorialManager._tutorialTip.
 */
using System;
using UnityEngine;

// 新手引导流程 UI显示之前，记录Player相关的属性
[Serializable]
public class TipInfo
{
    public string[] _unlockTowers = new string[] { };
    public string[] _UnlockLevels = new string[] { };
    public string[] _unlockSkills = new string[] { };
    public string[] _shopLevels   = new string[] {};
}

public class TutorialTip : ScriptableObject
{
    public TipInfo _tipInfo;
}
