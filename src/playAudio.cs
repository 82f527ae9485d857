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
        // The background starts again only once the score sound has ended, and is not restarted
        // while it plays.
        else if (!scoreAudio.isPlaying && !backgroundAudio.isPlaying)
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
