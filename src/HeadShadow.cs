/*
 * Shows a fading head-shadow copy of a ninja's head in that ninja's skin. Each time the object is
 * enabled, it picks the sprite and tint from the skin name. setShadowActive then places the head
 * under a shared parent, sets its starting alpha and starts fadeOut. fadeOut lowers the alpha to
 * zero, hands the head back to its owner's blinkHeads object and deactivates it. The object must
 * be active before setShadowActive runs, because OnEnable sets the color it copies and the
 * coroutine needs an active object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeadShadow : MonoBehaviour
{
    public Ninja ownerNinja;

    public Sprite amon;
    public Sprite bud;
    public Sprite calif;
    public Sprite curl;
    public Sprite hanzo;
    public Sprite jazz;
    public Sprite spike;
    public Sprite zomb;

    public GameObject jazzEye;

    private Color tempColor;
    private SpriteRenderer spriteRenderer;

    private string skinName;

    private float initialAlpha;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer> ();
    }

    private void OnEnable()
    {
		// A ninja with a pController uses the skin saved in the player's state, and any other
		// ninja looks its skin up by skinId.
		if (ownerNinja.pController != null) {
			skinName = SaveManager.Instance.state.equippedSkinName;
		} else {
			skinName = GameManager.Instance.skinRefList [ownerNinja.skinId].skinName;
		}

        // A name that matches no case leaves the previous sprite in place.
        switch (skinName)
        {
        case "amon":
            spriteRenderer.sprite = amon;
            break;

        case "bud":
            spriteRenderer.sprite = bud;
            break;

        case "calif":
            spriteRenderer.sprite = calif;
            break;

        case "curl":
            spriteRenderer.sprite = curl;
            break;

        case "hanzo":
            spriteRenderer.sprite = hanzo;
            break;

        case "jazz":
            spriteRenderer.sprite = jazz;
            break;

        case "spike":
            spriteRenderer.sprite = spike;
            break;

        case "zomb":
            spriteRenderer.sprite = zomb;
            break;
        }

        // Only the jazz skin takes the ninja's color and shows the separate eye sprite, so the eye
        // has to fade along with the head.
        if (skinName == "jazz") {
			spriteRenderer.color = ownerNinja.ninjaColor;
			jazzEye.SetActive (true);
		} else {
			spriteRenderer.color = Color.white;
			jazzEye.SetActive (false);
		}
    }

    public void setShadowActive(float alphaValue, Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        transform.parent = GameManager.Instance.idleBlinkHeadsParent;
        // Copies the color set in OnEnable so only the alpha changes, and fadeOut keeps reusing
        // tempColor as its running color.
        tempColor = spriteRenderer.color;
        tempColor.a = alphaValue;
        spriteRenderer.color = tempColor;
        if (skinName == "jazz")
        {
            jazzEye.GetComponent<SpriteRenderer>().color = tempColor;
        }
        StartCoroutine(fadeOut());
    }

    private IEnumerator fadeOut()
    {
        initialAlpha = tempColor.a;
        // Runs T*100 steps about 0.01 s apart, removing an equal share each time, so T = 0.5 gives
        // 50 steps of alpha/50 that end near zero.
        for (int i = 0; i < GameManager.Instance.headShadowFadeOutTime * 100; i++)
        {
            tempColor.a -= initialAlpha / (GameManager.Instance.headShadowFadeOutTime * 100);
            spriteRenderer.color = tempColor;
            if (skinName == "jazz")
            {
                jazzEye.GetComponent<SpriteRenderer>().color = tempColor;
            }
            yield return new WaitForSeconds(0.01f);
        }
        // Returning the head to its owner before deactivating lets it be shown again later.
        transform.parent = ownerNinja.blinkHeads.transform;
        gameObject.SetActive(false);
    }
}
