/*
 * Base for parsers that turn a TextAsset into DragonBonesData. Parse stores the name, text, bytes
 * and scale, then defers to a subclass's StartParse, which reports the result through Complete.
 */
using System;
using UnityEngine;

namespace DragonBones
{
    public abstract class DragonBonesDataParser
    {
        public string dataName { get; private set; }

        protected string _text;
        protected byte[] _bytes;
        protected float _scale;

        protected abstract DragonBonesData StartParse();
        protected abstract void StopParse();
        public event Action<DragonBonesData> completeEvent;
        
        public DragonBonesData Parse(string dataName, TextAsset data, float scale)
        {
            this.dataName = dataName;
            _text = data.text;
            _bytes = data.bytes;
            _scale = scale;
            
            // The result may be null when it arrives later through completeEvent.
            return StartParse();
        }

        public void Dispose()
        {
            StopParse();
        }

        protected void Complete(DragonBonesData dragonBonesData)
        {
            if (completeEvent != null)
            {
                completeEvent(dragonBonesData);
                // Clearing the handlers makes each subscription fire at most once; later Complete
                // calls reach nobody.
                completeEvent = null;
            }
        }
    }
}
