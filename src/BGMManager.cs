/*
 * Plays background music from a serialized list of clips on the attached AudioSource. Start picks
 * a random clip, BGMPlay starts it and fades the volume to 0.5, and BGMStop fades to silence,
 * stops, then picks a different clip for the next BGMPlay.
 */
using DG.Tweening;
using UnityEngine;

public class BGMManager : MonoBehaviour
{
    private AudioSource audioSourceBGM;
    [SerializeField]
    private AudioClip[] arrayAudioClipBGM;
    private int currentIndex = -1;

    private void Awake()
    {
        // Seeds Unity's shared Random from the tick count so the first clip differs between runs.
        Random.InitState(System.Environment.TickCount);
        audioSourceBGM = this.GetComponent<AudioSource>();
    }

    void Start()
    {
        currentIndex = Random.Range(0, arrayAudioClipBGM.Length);
        audioSourceBGM.clip = arrayAudioClipBGM[currentIndex];
    }

    public void BGMPlay()
    {
        audioSourceBGM.Play();
        audioSourceBGM.DOFade(0.5f, 0.4f);
    }

    public void BGMStop()
    {
        audioSourceBGM.DOFade(0, 0.4f).OnComplete(() =>
        {
            audioSourceBGM.Stop();

            // 次に鳴らすBGMのIndexを決定
            SetIndex();
        });
    }

    private void SetIndex()
    {
        int index;
        do
        {
            // Redraws until the index differs, so the same clip never plays twice in a row; a
            // single clip is kept.
            index = Random.Range(0, arrayAudioClipBGM.Length);
        } while (index == currentIndex && arrayAudioClipBGM.Length > 1);

        currentIndex = index;

        audioSourceBGM.clip = arrayAudioClipBGM[currentIndex];
    }
}
