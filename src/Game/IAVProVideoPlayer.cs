/*
 * Contract for controlling an AVPro Video player: open a file, seek, set looping, and play, stop,
 * pause or resume.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;

namespace Game
{

    public interface IAVProVideoPlayer
    {
        void OpenFile(string path);

        void Seek(float percent);

        void SetIsLoop(bool isLoop);

        void Play();

        void Stop();

        void Pause();

        void Resume();
    }
}
