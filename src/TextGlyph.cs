/*
 * Shows a short floating UI message at a world point. InstantiateGlyph spawns the prefab, sets its
 * target, type and amount, and activates it. Start then converts the target to screen space,
 * enables the child message for glyphType and starts an animation. The message slides by a
 * per-type offset while its alpha follows a curve, and mainGlyphObj is destroyed at the end. Types
 * 0 to 5 are insufficient funds, money gained, money spent, too complex, no space and max level.
 * Other values, or a concluded game, show nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextGlyph : MonoBehaviour
{
    public int moneyAmount;
    public int glyphType;
    public int glyphPos; //number indicates how many money glyphs are on the same point as current one
    public AnimationCurve alphaCurve;

    [SerializeField] private float insufficientFundsOffset;
    [SerializeField] private float gainedOffset;
    [SerializeField] private float spentOffset;

    [HideInInspector] public Vector3 target;
    private Vector3 startAnim;
    private Vector3 endAnim;

    /// <summary>
    /// Static slot used only inside InstantiateGlyph; it holds the most recently spawned glyph.
    /// </summary>
    private static GameObject glyphToInstantiate;

    [SerializeField] private float animSpeed;

    [SerializeField] private GameObject mainGlyphObj;
    [SerializeField] private GameObject moneyGlyph;
    [SerializeField] private GameObject insufficientFundsGlyph;
    [SerializeField] private GameObject tooComplexGlyph;
    [SerializeField] private GameObject notEnoughSpaceGlyph;
    [SerializeField] private GameObject maxLvlReachedGlyph;

    [SerializeField] private CanvasGroup glyphCanvas;
    [SerializeField] private TextMeshProUGUI moneyGlyphText;
    [SerializeField] private RawImage currencyIcon;

    [SerializeField] private Camera cam;
    [SerializeField] private UIManager uIManager;

    public static void InstantiateGlyph(GameObject glyph, int glyphType, int amount, Transform target)
    {
        glyphToInstantiate = Instantiate(glyph, target.position, Quaternion.identity);

        TextGlyph script = glyphToInstantiate.GetComponent<TextGlyph>();
        script.target = target.position;
        script.glyphType = glyphType;
        script.moneyAmount = amount;

        // Fields are set before activation, so Start sees target, type and amount already filled
        // in.
        glyphToInstantiate.SetActive(true);
    }
    private void Start()
    {
        insufficientFundsGlyph.SetActive(false);
        moneyGlyph.SetActive(false);
        mainGlyphObj.SetActive(true);
        // The serialized camera and UIManager are overwritten here by the main camera and the
        // object named UIManager.
        cam = Camera.main;
        uIManager = GameObject.Find("UIManager").GetComponent<UIManager>();
        // Screen point: x and y in pixels, z the depth from the camera; every child message starts
        // here.
        startAnim = cam.WorldToScreenPoint(target);
        moneyGlyph.transform.position = startAnim;
        insufficientFundsGlyph.transform.position = startAnim;
        tooComplexGlyph.transform.position = startAnim;
        notEnoughSpaceGlyph.transform.position = startAnim;
        maxLvlReachedGlyph.transform.position = startAnim;

        if (!uIManager.isGameConcluded)
        {
            switch (glyphType)
            {
                case 0: //insufficient funds glyph
                    endAnim = CalcOffset(insufficientFundsGlyph, insufficientFundsOffset);
                    insufficientFundsGlyph.SetActive(true);
                    StartCoroutine(GlyphAnim(insufficientFundsGlyph));
                    break;
                case 1: //positive money glyph
                    endAnim = CalcOffset(moneyGlyph, gainedOffset);
                    // TextMeshPro rich-text colour tag: green with a plus sign for gains, red with
                    // a minus sign for spending.
                    moneyGlyphText.text = string.Format("<#00FF00>+{0}", moneyAmount);
                    currencyIcon.color = new Color32(0, 255, 0, 255);
                    moneyGlyph.SetActive(true);
                    StartCoroutine(GlyphAnim(moneyGlyph));
                    break;
                case 2: //negative money glyph
                    endAnim = CalcOffset(moneyGlyph, spentOffset);
                    moneyGlyphText.text = string.Format("<#FF0000>-{0}", moneyAmount);
                    currencyIcon.color = new Color32(255, 0, 0, 255);
                    moneyGlyph.SetActive(true);
                    StartCoroutine(GlyphAnim(moneyGlyph));
                    break;
                case 3: //structure error - too complex projectile blocking path
                    endAnim = CalcOffset(tooComplexGlyph, insufficientFundsOffset);
                    tooComplexGlyph.SetActive(true);
                    StartCoroutine(GlyphAnim(tooComplexGlyph));
                    break;
                case 4: //structure error - no space to place structure
                    endAnim = CalcOffset(notEnoughSpaceGlyph, insufficientFundsOffset);
                    notEnoughSpaceGlyph.SetActive(true);
                    StartCoroutine(GlyphAnim(notEnoughSpaceGlyph));
                    break;
                case 5: //crafting error - max level reached
                    endAnim = CalcOffset(maxLvlReachedGlyph, insufficientFundsOffset);
                    maxLvlReachedGlyph.SetActive(true);
                    StartCoroutine(GlyphAnim(maxLvlReachedGlyph));
                    break;
                default:
                    break;
            }
        }
    }

    private Vector3 CalcOffset(GameObject glyph, float offset)
    {
        // The child already sits at startAnim, so the end point is the same screen point shifted
        // vertically by offset pixels.
        return new Vector3(glyph.transform.position.x, glyph.transform.position.y + offset, glyph.transform.position.z);
    }
    IEnumerator GlyphAnim(GameObject glyph)
    {
        var step = 0f;
        while (step < 1f)
        {
            // step grows by animSpeed per second, so animSpeed 2 finishes in half a second;
            // Vector3.Lerp clamps a final step above 1.
            step += animSpeed * Time.deltaTime;
            glyph.transform.position = Vector3.Lerp(startAnim, endAnim, step);
            glyphCanvas.alpha = alphaCurve.Evaluate(step);
            // Advances once per rendered frame, after rendering.
            yield return new WaitForEndOfFrame();
        }
        Destroy(mainGlyphObj);
    }
}
