/*
 * Holds public static prompt strings for the wall-drawing tools: one set in Chinese and a parallel
 * set whose names end in "_En". The fields are not readonly, so other code can reassign them at
 * runtime. Nothing in this class chooses between the two sets.
 */
using UnityEngine;

public class PromptPanelMesg
{
    /// <summary>
    /// Each base-named message has a matching "_En" field, so code that picks a language can add or
    /// drop the suffix and find the pair.
    /// </summary>
    public static string StartClickMesg = "点击左键，开始绘制";
    public static string MoveClickMesg = "移动至结束的位置，点击左键连续绘制,右键结束";
    public static string RectMoveClickMesg = "移动至结束的位置，点击左键鼠标结束绘制,右键取消";
    public static string RectContinueWallMesg = "按住ctrl键，可以连续绘制矩形墙";
    public static string FillMatWallMesg = "点击墙面，改变墙面的图案";
    public static string NotFillMatWallMesg = "这里不能被更改图案";
    public static string FillPrefabWallMesg= "点击墙面，更换类型";
    public static string InsertCornerMesg = "左键点击墙，添加墙角";
    public static string DelWallMesg= "左键点击墙或者墙角，删除墙或者墙角";
    /// <summary>
    /// The only message here with no "_En" counterpart.
    /// </summary>
    public static string ExceedHeight = "错误数值，请输入正确数值！";

    public static string StartClickMesg_En = "Click left button to draw";
    public static string MoveClickMesg_En = "Click right button to terminal the wall";
    public static string RectMoveClickMesg_En = "Click left button to finish ";
    public static string RectContinueWallMesg_En = "按住ctrl键，可以连续绘制矩形墙";
    public static string FillMatWallMesg_En = "Click wall surface to change texture";
    public static string NotFillMatWallMesg_En = "Can not change texture";
    public static string FillPrefabWallMesg_En = "Click to change the type of wall";
    public static string InsertCornerMesg_En = "Click wall to add corner";
    public static string DelWallMesg_En = "Click wall or corner to delete";
}
