/*
 * Lets the player cycle the character's skin color. On enable it waits for the Spine skeleton,
 * finds seven slots, and paints them and three UI images with the saved default color from
 * GameManager's color list. getNextColor and getPrevColor step a wrapping index through that list,
 * store it through SaveManager and repaint the same targets. They therefore depend on starter
 * having found the slots first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
public class ColorSelector : MonoBehaviour
{
    /// <summary>
    /// Index into GameManager.Instance.colorList. starter loads it from the save so stepping starts
    /// from the color already shown.
    /// </summary>
    int colorId = 0;
    public Image bodyColor;
    public Image swordTiltColor;
    public Image handColor;
    public SkeletonGraphic jazzAnimation;
    private Slot jazzEar, jazzEar2, jazzEyebrow, jazzSecondColor, jazzBody, jazzLeg, jazzLeg2;
    private void OnEnable()
    {
        StartCoroutine(starter());
    }
    IEnumerator starter()
    { 
        // The SkeletonGraphic may not have built its Skeleton when this is enabled. WaitWhile
        // checks again each frame, so no FindSlot call runs until the skeleton exists.
        yield return new WaitWhile(() => jazzAnimation.Skeleton == null);
        jazzEar = jazzAnimation.Skeleton.FindSlot("ear");
        jazzEar2 = jazzAnimation.Skeleton.FindSlot("ear2");
        jazzEyebrow = jazzAnimation.Skeleton.FindSlot("eyebrow_single");
        jazzSecondColor = jazzAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
        jazzBody = jazzAnimation.Skeleton.FindSlot("body");
        jazzLeg = jazzAnimation.Skeleton.FindSlot("leg");
        jazzLeg2 = jazzAnimation.Skeleton.FindSlot("leg2");
        // The saved id must be a valid index into colorList, because it is used directly for all
        // ten color assignments below.
        colorId = SaveManager.Instance.state.defaultSkinColorId;
        jazzEar.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzEar2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzEyebrow.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzSecondColor.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzBody.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzLeg.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzLeg2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        bodyColor.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
        swordTiltColor.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
        handColor.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
    }
    public void getNextColor()
    {
        // Wraps past the last entry: with 5 colors, index 4 steps to 0.
        if (colorId == GameManager.Instance.colorList.Count - 1)
        {
            colorId = 0;
        }
        else
        {
            colorId++;
        }
        // The new index is saved before repainting, so the stored default matches what is shown.
        SaveManager.Instance.SetDefaultSkinColor(colorId);

        jazzEar.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEar2.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEyebrow.SetColor(GameManager.Instance.colorList[colorId]);
        jazzSecondColor.SetColor(GameManager.Instance.colorList[colorId]);
        jazzBody.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg2.SetColor(GameManager.Instance.colorList[colorId]);
        bodyColor.color = GameManager.Instance.colorList[colorId];
        swordTiltColor.color = GameManager.Instance.colorList[colorId];
        handColor.color = GameManager.Instance.colorList[colorId];
    }
    public void getPrevColor()
    {
        // Wraps backward: with 5 colors, index 0 steps to 4.
        if (colorId == 0)
        {
            colorId = GameManager.Instance.colorList.Count-1;
        }
        else
        {
            colorId--;
        }

        SaveManager.Instance.SetDefaultSkinColor(colorId);
        jazzEar.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEar2.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEyebrow.SetColor(GameManager.Instance.colorList[colorId]);
        jazzSecondColor.SetColor(GameManager.Instance.colorList[colorId]);
        jazzBody.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg2.SetColor(GameManager.Instance.colorList[colorId]);
        bodyColor.color = GameManager.Instance.colorList[colorId];
        swordTiltColor.color = GameManager.Instance.colorList[colorId];
        handColor.color = GameManager.Instance.colorList[colorId];
    }
}
