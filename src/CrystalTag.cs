/*
 * Animates a floating, spinning marker and a name label that appears when clicked, with scale-in
 * and scale-out transitions driven by iTween. Awake finds the Body and Text children, saves the
 * body's scale and hides the label. Update requests a bobbing and rotating tween on the body every
 * frame. JumpIn and JumpOut scale the body from and to zero, and their completion callbacks move
 * jumpState: 1 while entering, 2 once shown, 3 while leaving, 0 once hidden.
 */
using UnityEngine;

public class CrystalTag : MonoBehaviour 
{
    public float offset = 0.5f;
    public float[] textDistanceLimit = {5,15};

    private GameObject body;
    private GameObject textObj;
    private TextMesh text;
    private Vector3 savedBodyScale;

    public int jumpState = 0;

    void Awake()
    {
        Transform bodyTra = transform.FindChild("Body");
        if (bodyTra)
        {
            body = bodyTra.gameObject;
            savedBodyScale = bodyTra.localScale;
        }
        Transform textTra = transform.FindChild("Text");
        if (textTra)
        {
            textObj = textTra.gameObject;
            text = textObj.GetComponent<TextMesh>();
            // The label shows this GameObject's name, tinted through TextMesh rich text.
            text.text = "<color=#eeeeeeee>" + gameObject.name + "</color>";
            textObj.SetActive(false); 
        } 
    }
    void Start()
    {
        
    }

    void Update()
    {
        // The body bobs to local y offset and back in a ping-pong loop, and turns toward local y
        // 180 in a repeating loop, each over one second.
        iTween.MoveTo(body, iTween.Hash("y",offset, "islocal",true, "time", 1, "delay", 0, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(body, iTween.Hash("y", 180, "islocal", true, "time", 1, "delay", 0, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
    }

    void OnMouseDown()
    {
        // A click reveals the label only while it is hidden. The label fades in from alpha 0 and
        // moves from local y 1.5 to its resting place. OnMouseDown needs a collider on this
        // object.
        if (!textObj.activeSelf)
        {
            textObj.SetActive(true);
            iTween.ColorFrom(textObj, iTween.Hash("a", 0, "time", 1.0f, "easetype", iTween.EaseType.easeInOutExpo));
            iTween.MoveFrom(textObj, iTween.Hash("y", 1.5f, "islocal", true, "time", 1, "delay", 0, "easetype", iTween.EaseType.easeInOutExpo));
        }
    }

    public void JumpIn()
    {
        gameObject.SetActive(true);
        // ScaleFrom animates from zero up to the scale the body holds at call time, so the body is
        // set to savedBodyScale first.
        body.transform.localScale = savedBodyScale;
        this.jumpState = 1;
        // When the tween finishes, iTween calls AfterJumpIn by name on this GameObject.
        iTween.ScaleFrom(body, iTween.Hash("scale", new Vector3(0, 0, 0), "islocal", true, "time", 1, "delay", 0, "easetype", iTween.EaseType.easeInOutExpo, "oncomplete", "AfterJumpIn", "oncompletetarget", gameObject));
    }
    void AfterJumpIn()
    {
        this.jumpState = 2;
    }
    public void JumpOut()
    {
        // The label is hidden at once, before the body shrinks.
        textObj.SetActive(false);
        this.jumpState = 3;
        iTween.ScaleTo(body, iTween.Hash("scale", new Vector3(0, 0, 0), "islocal", true, "time", 1, "delay", 0, "easetype", iTween.EaseType.easeInOutExpo, "oncomplete", "AfterJumpOut", "oncompletetarget", gameObject));
    }
    void AfterJumpOut()
    {
        this.jumpState = 0;
        // ScaleTo leaves the body at zero, so the saved scale is restored before the object is
        // deactivated.
        body.transform.localScale = savedBodyScale;
        gameObject.SetActive(false);
    }
}
