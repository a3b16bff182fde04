/*
 * Loads every AudioClip under Resources/Sounds at Awake into a dictionary keyed by clip name, and
 * plays a named clip at a world position.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public Dictionary<string, AudioClip> soundDict = new Dictionary<string, AudioClip>();

    public static SoundManager Instance { get; private set; }
    void Awake()
    {
        Instance = this;

        //加载Souce
        AudioClip[] sources = Resources.LoadAll<AudioClip>("Sounds");


        for (int i = 0; i < sources.Length; i++)
        {
            AudioClip audioClip = sources[i];
            string name = audioClip.name;
            // A clip with a name already present replaces the earlier one.
            soundDict[name] = audioClip;
            print(name);
        }
    }

    //切换类型音乐
    public void PlayMusic(string musicName)
    {
 
    }

    //播放源
    public void Play3DSound(string soundName, Vector3 pos)
    {
        // Unknown names are ignored and nothing plays.
        if (!soundDict.ContainsKey(soundName))
        {
            return;
        }
        AudioClip src = soundDict[soundName];
        AudioSource.PlayClipAtPoint(src, pos);
    }
}
