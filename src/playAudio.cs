using UnityEngine;

public class playAudio : MonoBehaviour
{
    [SerializeField] AudioSource scoreAudio;
    [SerializeField] AudioSource backgroundAudio;

    [SerializeField] bool audioCond = false;
    void Start()
    {
        backgroundAudio = GetComponent<AudioSource>();
        scoreAudio = transform.GetChild(0).GetComponent<AudioSource>();
        audioCond = false;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            backgroundAudio.Stop();
            scoreAudio.Play();
        }
        else
        {
            backgroundAudio.Play();
            scoreAudio.Stop();
        }
    }
    public void setAudioCond(bool audioCond)
    {
        this.audioCond = audioCond;
    }
}
