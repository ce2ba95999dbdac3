using DigitalRuby.SoundManagerNamespace;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the level-bar sound when the public method eventSound is called.
/// </summary>
public class OpenBoxEquipExp : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void eventSound()
    {
        // Follows the sound-effects setting; nothing plays when effects are off.
        if (SoundManager.GetInstance().isEffectOpen())
        {
            audioSource.Play();

        }
    }
}
