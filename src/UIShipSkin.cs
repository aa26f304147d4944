/*
 * Shows one ship skin as a shop card: Setup stores the skin, builds a UI copy of its model once
 * through Refresh, switches materials to the opaque UI shader and lists a description for each
 * power. Refresh also picks one background and applies the skin's texture. LateUpdate fades the
 * model by writing its own alpha times the parent canvas alpha to each material's _Visibility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIShipSkin : MonoBehaviour
{
    public ShipSkin skin;
    public Transform graphicsHolder;
    public GameEffect buyEffect;
    Transform graphics;
    public Text boatTitle;
    public Text boatDesc;
    internal CanvasGroup parentCanvas;
    CanvasGroup canvasGroup;
    MeshRenderer[] rends;

    public GameObject normalBg;
    public GameObject lockedBg;
    public Image lockedFrame;
    public Image lockedBgObj;
    public Color affordableBgColor = Color.white;
    public Color expensiveBgColor = Color.white;
    public Sprite affordableLockedFrame;
    public Sprite expensiveLockedFrame;

    public GameObject specialBg;
    public Transform shine;

    [Header("Powers")]
    public RectTransform powerDescriptionHolder;
    public PowerDescription powerDescTemplate;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Hidden so only the clones made in Setup show.
        powerDescTemplate.gameObject.SetActive(false);
    }

    public void Setup(ShipSkin newSkin)
    {
        skin = newSkin;
        Refresh();
        foreach (var item in this.transform.GetComponentsInChildren<MeshRenderer>(true))
        {
            foreach (var mat in item.materials)
            {
                mat.shader = The.resources.shaders.standardOpaque;
                mat.SetFloat("_Curve", 0);
            }
        }
        // Only active children are destroyed, clearing entries from an earlier Setup while leaving
        // inactive objects in place.
        foreach (Transform child in powerDescriptionHolder)
        {
            if (child.gameObject.activeSelf)
                Destroy(child.gameObject);
        }
        foreach (var power in skin.powers)
        {
            if (power.type == BoatPower.Type.None) continue;
            var powerObj = Instantiate<PowerDescription>(powerDescTemplate, powerDescriptionHolder);
            powerObj.transform.localPosition = Vector3.zero;
            powerObj.transform.localScale = Vector3.one;
            powerObj.SetPower(power);
            powerObj.gameObject.SetActive(true);
        }
    }

    private void LateUpdate()
    {
        // Runs only once parentCanvas is set, and rends must already be filled by Refresh. For
        // example card alpha 0.5 under a parent at 0.8 gives _Visibility 0.4.
        if (parentCanvas)
        {
            foreach (var item in rends)
            {
                foreach (var mat in item.materials)
                {
                    mat.SetFloat("_Visibility", canvasGroup.alpha * parentCanvas.alpha);
                }
            }
        }
    }

    public void Unlock()
    {
        if (buyEffect)
            buyEffect.gameObject.SetActive(true);
        Refresh();
    }

    public void Refresh()
    {
        if (!skin) return;
        // The model is built once per card; later calls reuse it and only update texts, background
        // and textures.
        if (!graphics)
        {
            graphics = Instantiate<ShipSkin>(skin, graphicsHolder).transform;
            graphics.localPosition = skin.uiOffset;
            graphics.localRotation = Quaternion.identity;
            graphics.localScale = Vector3.one * skin.uiScale;
            if (shine)
                shine.transform.position = graphics.GetComponent<ShipSkin>().graphicsCenter.position;
            // Renderers are gathered from the whole card, inactive ones included, and every object
            // is put on layer 5, Unity's UI layer.
            rends = this.transform.GetComponentsInChildren<MeshRenderer>(true);
            foreach (var item in this.transform.GetComponentsInChildren<Transform>(true))
            {
                item.gameObject.layer = 5;
            }
        }
        if (boatTitle)
        {
            boatTitle.text = skin.shipTitle;
        }
        if (boatDesc)
        {
            boatDesc.text = skin.shipDescription;
        }
        // All three backgrounds are cleared and exactly one is turned on: special when the skin
        // has powers, whatever its ownership; normal when this object's name is in
        // Var.boughtShips; otherwise locked, with the affordable frame and color.
        specialBg.SetActive(false);
        normalBg.SetActive(false);
        lockedBg.SetActive(false);
        if (skin.HasPowers())
        {
            specialBg.SetActive(true);
        }
        else if (Var.boughtShips.Contains(this.name))
        {
            normalBg.SetActive(true);
        }
        else
        {
            lockedBg.SetActive(true);
            lockedFrame.sprite = affordableLockedFrame;
            lockedBgObj.color = affordableBgColor;
        }
        foreach (var item in rends)
        {
            foreach (var mat in item.materials)
            {
                mat.mainTexture = skin.activeTexture;
                mat.shader = The.resources.shaders.standardOpaque;
                mat.SetFloat("_Curve", 0);
            }
        }
    }
}
