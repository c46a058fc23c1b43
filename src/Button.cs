/*
 * Tints a button's front and mark images between serialized pushed and released colors. The
 * background on this object's own Image is set only once, in Start, to its released color; Push
 * and Pull leave it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button : MonoBehaviour
{
    [SerializeField]
    private Image imageFront;
    [SerializeField]
    private Image imageMark;
    private Image imageBackground;

    [Header("------ Color ------")]
    [SerializeField]
    private Color colorPushFront;
    [SerializeField]
    private Color colorPushMark;
    [SerializeField]
    private Color colorPullFront;
    [SerializeField]
    private Color colorPullMark;
    [SerializeField]
    private Color colorPullBackground;

    private void Awake()
    {
        imageBackground = this.GetComponent<Image>();
    }

    private void Start()
    {
        imageBackground.color = colorPullBackground;
        imageFront.color = colorPullFront;
        imageMark.color = colorPullMark;
    }

    public void Push()
    {
        imageFront.color = colorPushFront;
        imageMark.color = colorPushMark;
    }

    public void Pull()
    {
        imageFront.color = colorPullFront;
        imageMark.color = colorPullMark;
    }
}
