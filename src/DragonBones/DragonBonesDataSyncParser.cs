/*
 * Parses on the calling thread: non-empty text is read as JSON, otherwise bytes are used. The
 * result is named, passed to completeEvent and returned.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace DragonBones
{
    public class DragonBonesDataSyncParser : DragonBonesDataParser
    {
        protected override DragonBonesData StartParse()
        {
            DragonBonesData dragonBonesData = null;
            
            if (String.IsNullOrEmpty(_text))
            {
                dragonBonesData = ParseDragonBonesData(_bytes, _scale);
            }
            else
            {
                dragonBonesData = ParseDragonBonesData((Dictionary<string, object>)Json.Deserialize(_text), _scale);
            }
            dragonBonesData.name = dataName;
         
            Complete(dragonBonesData);
         
            return dragonBonesData;
        }
        
        protected DragonBonesData ParseDragonBonesData(object rawData, float scale = 1)
        {
            // A byte array goes to BinaryDataParser, anything else such as the JSON dictionary to
            // ObjectDataParser.
            return (rawData is byte[] ? new BinaryDataParser() : new ObjectDataParser()).ParseDragonBonesData(rawData, scale);
        }

        /// <summary>
        /// Nothing to cancel, since StartParse finishes all work before returning.
        /// </summary>
        protected override void StopParse()
        {
        }
    }
}
