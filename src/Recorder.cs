/*
 * Records per-frame snapshots of registered transforms, optional sprite renderer visibility, game
 * time, frame delta and one audio clip into ring buffers of Defs.recordFrames slots, then replays
 * them. Recording writes into slot writePos via Record and advances with RecordNextFrame, which
 * wraps to slot 0 and sets wrapped once the buffer has filled. Before a wrapped buffer is played
 * back, PlaybackNormalize rotates every buffer so that slot writePos moves to index 0. The
 * Playback methods then move readPos and apply that slot to the transforms and audio. SaveObjects
 * and RestoreObjects keep a separate single snapshot of the live transforms and, when flagged,
 * rigidbody velocities.
 */
using System.Collections.Generic;
using UnityEngine;



public class Recorder : MonoBehaviour
{

    /// <summary>
    /// Registered objects; each holds its own per-frame arrays indexed by the same writePos and
    /// readPos as the buffers here.
    /// </summary>
    public List<RecordObject> objects;
    /// <summary>
    /// AudioSources added to this GameObject by RecordAudioClip, one per distinct clip, reused for
    /// later frames with the same clip.
    /// </summary>
    public List<AudioSource> audioSources;

    // State
    public bool record = false;
    /// <summary>
    /// Slot that Record fills; right after RecordNextFrame it points at the slot about to be
    /// overwritten, which holds the oldest frame once wrapped.
    /// </summary>
    public int writePos = 0;
    public int readPos = 0;
    /// <summary>
    /// Ring capacity, set to Defs.recordFrames by Reset; all modulo arithmetic in PlaybackNormalize
    /// uses it.
    /// </summary>
    public int size = 0;
    /// <summary>
    /// True once writePos has wrapped at least once, so every slot holds a frame; the playback end
    /// tests depend on it.
    /// </summary>
    public bool wrapped = false;
    public bool playbackMode = false;

    // Record buffers
    AudioSource[] audio = new AudioSource[Defs.recordFrames];
    float[] audioVolume = new float[Defs.recordFrames];

    float[] time = new float[Defs.recordFrames];
    public float lastDeltaTime = 0f;
    /// <summary>
    /// Delta time recorded with each frame, returned by PlaybackGetDelayOfFrame as the wait before
    /// stepping on.
    /// </summary>
    float[] frameTime = new float[Defs.recordFrames];
    public Game game;

    void Awake()
    {
        objects = new List<RecordObject>();
        audioSources = new List<AudioSource>();
        game = Global.global.game;
        Reset();
    }



    /// <summary>
    /// Runs after all Update calls each frame, so the game callback sees this frame's final
    /// transforms.
    /// </summary>
    public void LateUpdate()
    {
        game.recording();
    }



    /// <summary>
    /// Stores the clip in the current writePos slot, so only one clip per frame survives and a
    /// later call in the same frame replaces it. Null clips and zero volume are ignored, leaving
    /// the slot as RecordNextFrame cleared it. A source already holding the clip is reused;
    /// otherwise a new non-looping one is added to this GameObject and remembered.
    /// </summary>
    public void RecordAudioClip(AudioClip audioClip, float volume = 1f)
    {
        if (audioClip == null || volume == 0f)
        {
            return;
        }

        foreach (var audio in audioSources)
        {
            if (audio.clip == audioClip)
            {
                this.audio[writePos] = audio;
                this.audioVolume[writePos] = volume;
                return;
            }
        }
        // Not found
        AudioSource createdAudio = gameObject.AddComponent<AudioSource>();
        createdAudio.clip = audioClip;
        createdAudio.playOnAwake = false;
        createdAudio.loop = false;
        audioSources.Add(createdAudio);
        this.audio[writePos] = createdAudio;
        this.audioVolume[writePos] = volume;
    }



    /// <summary>
    /// Registers a transform for recording. Sprite visibility is tracked only when the flag is set
    /// and the transform has a SpriteRenderer; otherwise spriteRenderer stays null and Record and
    /// PlaybackCurrentFrame skip it.
    /// </summary>
    public void AddObject(Transform transform, RecordObject.RecordFlags recordFlags = RecordObject.RecordFlags.RecordDefaults)
    {
        RecordObject recordObject = new RecordObject();
        {
            recordObject.transform = transform;
            recordObject.recordFlags = recordFlags;
        }

        // Create sprite renderer active flags
        if ((recordFlags & RecordObject.RecordFlags.RecordSpriteRendererActive) != 0)
        {
            SpriteRenderer spriteRenderer = transform.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                recordObject.spriteRenderer = spriteRenderer;
                recordObject.spriteRendererActive = new bool[Defs.recordFrames];
            }
        }

        objects.Add(recordObject);
    }



    /// <summary>
    /// Starts a fresh recording without clearing old frame data; clearing audio slot 0 keeps an old
    /// clip from playing on the first frame.
    /// </summary>
    public void Reset()
    {
        writePos = 0;
        readPos = 0;

        size = Defs.recordFrames;
        wrapped = false;
        lastDeltaTime = 0f;

        audio[writePos] = null;     // null sentinel for audio clips
    }



    /// <summary>
    /// Writes every registered object's current state plus the given times into slot writePos;
    /// calling it twice before RecordNextFrame overwrites the same slot.
    /// </summary>
    public void Record(float gameTime, float deltaTime)
    {
        foreach (RecordObject recordObject in objects)
        {
            recordObject.position[writePos] = recordObject.transform.position;
            recordObject.scale[writePos] = recordObject.transform.localScale;
            recordObject.rotation[writePos] = recordObject.transform.rotation;

            if (recordObject.spriteRenderer != null)
            {
                recordObject.spriteRendererActive[writePos] = recordObject.spriteRenderer.enabled;
            }
        }

        time[writePos] = gameTime;
        frameTime[writePos] = deltaTime;
    }



    /// <summary>
    /// Advances to the next slot, wrapping at size. Example with size 4: writePos 3 becomes 4,
    /// which equals size, so it resets to 0 and wrapped turns true.
    /// </summary>
    public void RecordNextFrame()
    {
        writePos += 1;

        if (writePos == size)
        {
            writePos = 0;
            wrapped = true;
        }

        // Clears the new slot's audio so the frame stays silent unless RecordAudioClip fills it.
        audio[writePos] = null;
    }



    /// <summary>
    /// Restores the recorded volume before playing, since PlaybackMuteAllAudioClips may have set it
    /// to zero.
    /// </summary>
    public void PlaybackCurrentAudioFrame()
    {
        if (audio[readPos] != null)
        {
            audio[readPos].volume = audioVolume[readPos];
            audio[readPos].Play();
        }
    }



    /// <summary>
    /// Applies slot readPos to every registered transform and sprite renderer; audio is left alone.
    /// </summary>
    public void PlaybackCurrentFrame()
    {
        foreach (RecordObject recordObject in objects)
        {
            recordObject.transform.position = recordObject.position[readPos];
            recordObject.transform.localScale = recordObject.scale[readPos];
            recordObject.transform.rotation = recordObject.rotation[readPos];

            if (recordObject.spriteRenderer != null)
            {
                recordObject.spriteRenderer.enabled = recordObject.spriteRendererActive[readPos];
            }
        }
    }



    // Removes wrapping and sets playback to last frame
    public void PlaybackNormalize()
    {
        // An unwrapped buffer already runs oldest to newest from index 0, so it stays in place.
        if (wrapped == false)
        {
            return; // do not modify
        }

        // Rotation offset: old slot writePos becomes index 0. Example with size 4 and writePos 1:
        // new indexes 0 to 3 take old slots 1, 2, 3, 0.
        int n = writePos;

        foreach (RecordObject recordObject in objects)
        {
            // New arrays are filled and swapped in instead of rotating in place, so reads never
            // see values already moved.
            Vector3[] position = new Vector3[Defs.recordFrames];
            Vector3[] scale = new Vector3[Defs.recordFrames];
            Quaternion[] rotation = new Quaternion[Defs.recordFrames];
            bool[] spriteRendererActive = null;
            if (recordObject.spriteRenderer != null)
            {
                spriteRendererActive = new bool[Defs.recordFrames];
            }

            for (int i = 0; i < size; ++i)
            {
                position[i] = recordObject.position[(n + i) % size];
                scale[i] = recordObject.scale[(n + i) % size];
                rotation[i] = recordObject.rotation[(n + i) % size];
                if (recordObject.spriteRenderer != null)
                {
                    spriteRendererActive[i] = recordObject.spriteRendererActive[(n + i) % size];
                }
            }

            recordObject.position = position;
            recordObject.scale = scale;
            recordObject.rotation = rotation;
            if (recordObject.spriteRenderer != null)
            {
                recordObject.spriteRendererActive = spriteRendererActive;
            }
        }


        // Normalize playback buffers
        AudioSource[] audioBuff = new AudioSource[Defs.recordFrames];
        {
            float[] audioVolumeBuff = new float[Defs.recordFrames];
            {
                float[] timeBuff = new float[Defs.recordFrames];
                {
                    float[] frameTimeBuff = new float[Defs.recordFrames];

                    for (int i = 0; i < size; ++i)
                    {
                        audioBuff[i] = audio[(n + i) % size];
                        audioVolumeBuff[i] = audioVolume[(n + i) % size];
                        timeBuff[i] = time[(n + i) % size];
                        frameTimeBuff[i] = frameTime[(n + i) % size];
                    }
                    this.audio = audioBuff;
                    this.audioVolume = audioVolumeBuff;
                    this.time = timeBuff;
                    this.frameTime = frameTimeBuff;

                    // End playback
                    this.writePos = this.size - 1;
                }
            }
        }
    }



    /// <summary>
    /// Steps back one frame, stopping at 0, and applies it with its audio.
    /// </summary>
    public void PlaybackPrev()
    {
        if (readPos > 0)
        {
            readPos -= 1;
        }
        PlaybackCurrentFrame();
        PlaybackCurrentAudioFrame();
    }



    public void PlaybackStopAllAudioClips()
    {
        foreach (var audioSource in audioSources)
        {
            audioSource.Stop();
        }
    }



    public void PlaybackMuteAllAudioClips()
    {
        foreach (var audioSource in audioSources)
        {
            audioSource.volume = 0;
        }
    }


    // Returns bool EOS
    public bool PlaybackGetDelayOfFrame(out float nextTime)
    {
        // Uses the same end test as PlaybackNext without moving readPos. At the end nextTime stays
        // 0; otherwise it is the delta recorded with the current frame.
        bool eos = false;       // result

        nextTime = 0f;
        int next = -1;

        // Wrapped, the last playable index is writePos; unwrapped, writePos is the next unrecorded
        // slot, so the last is writePos - 1. Example unwrapped with writePos 5: readPos 3 may
        // advance to 4, and readPos 4 is the end.
        if (wrapped)
        {
            if (readPos < writePos)
            {
                next = readPos + 1;
            }
            else
            {
                eos = true;
            }
        }
        else
        {
            if (readPos < writePos - 1)
            {
                next = readPos + 1;
            }
            else
            {
                eos = true;
            }
        }


        if (eos)
        {
            return true;
        }

        nextTime = frameTime[readPos];
        return false;
    }



    /// <summary>
    /// Advances readPos under the same bounds and applies the frame even at the end, reapplying the
    /// last one. Audio plays only with autoPlayback, so manual stepping stays silent. Returns true
    /// when no further frame exists.
    /// </summary>
    public bool PlaybackNext(bool autoPlayback = false)
    {
        bool eos = false;       // result

        if (wrapped)
        {
            if (readPos < writePos)
            {
                readPos += 1;
            }
            else
            {
                eos = true;
            }
        }
        else
        {
            if (readPos < writePos - 1)
            {
                readPos += 1;
            }
            else
            {
                eos = true;
            }
        }

        PlaybackCurrentFrame();
        if (autoPlayback)
        {
            PlaybackCurrentAudioFrame();
        }

        return eos;
    }



    public float PlaybackGameTime()
    {
        return time[readPos];
    }



    /// <summary>
    /// The frame index must lie between 0 and Defs.recordFrames - 1.
    /// </summary>
    public float PlaybackGameTime(int frame)
    {
        return time[frame];
    }



    public void PlaybackRewind()
    {
        readPos = 0;
        PlaybackCurrentFrame();
        PlaybackCurrentAudioFrame();
    }



    /// <summary>
    /// Forward seeks are clamped to writePos; the frame is applied without playing its audio.
    /// </summary>
    public void PlaybackSeek(int position)
    {
        if (position > writePos)
        {
            position = writePos;    // cannot seek to the unrecorded parts
        }
        readPos = position;
        PlaybackCurrentFrame();
        // Do not play any sound
    }



    public int PlaybackPosition()
    {
        return readPos;
    }



    /// <summary>
    /// writePos - 1 floored at 0, so an empty recording with writePos 0 reports 0.
    /// </summary>
    public int PlaybackSize()
    {
        int size = writePos - 1;
        if (size < 0)
        {
            size = 0;
        }

        return size;
    }



    /// <summary>
    /// Full capacity once wrapped, otherwise writePos - 1, floored at 0. Example: unwrapped with
    /// writePos 10 gives 9.
    /// </summary>
    public int RecordSize()
    {
        int size = 0;

        if (wrapped == false)
        {
            size = writePos - 1; // minus 1, because first frame is written on script start (otherwise we would need a special check for first frame)
        }
        else
        {
            size = this.size;
        }

        if (size < 0)
        {
            size = 0;
        }

        return size;
    }


    /// <summary>
    /// Snapshots live transforms, apart from the ring buffers, and for SavePhysics objects with a
    /// Rigidbody also their velocities; RestoreObjects writes the same values back.
    /// </summary>
    public void SaveObjects()
    {
        foreach (RecordObject recordObject in objects)
        {
            recordObject.savedPosition = recordObject.transform.position;
            recordObject.savedScale = recordObject.transform.localScale;
            recordObject.savedRotation = recordObject.transform.rotation;

            if ((recordObject.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0)
            {
                if (recordObject.transform.GetComponent<Rigidbody>())
                {
                    recordObject.savedPhysicsAngularVelocity = recordObject.transform.GetComponent<Rigidbody>().angularVelocity;
                    recordObject.savedPhysicsVelocity = recordObject.transform.GetComponent<Rigidbody>().velocity;
                }
            }
        }
    }



    /// <summary>
    /// Writes back the last SaveObjects snapshot, with velocities only for SavePhysics objects that
    /// have a Rigidbody.
    /// </summary>
    public void RestoreObjects()
    {
        foreach (RecordObject recordObject in objects)
        {
            recordObject.transform.position = recordObject.savedPosition;
            recordObject.transform.localScale = recordObject.savedScale;
            recordObject.transform.rotation = recordObject.savedRotation;

            if ((recordObject.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0)
            {
                if (recordObject.transform.GetComponent<Rigidbody>())
                {
                    recordObject.transform.GetComponent<Rigidbody>().angularVelocity = recordObject.savedPhysicsAngularVelocity;
                    recordObject.transform.GetComponent<Rigidbody>().velocity = recordObject.savedPhysicsVelocity;
                }
            }
        }
    }
}
