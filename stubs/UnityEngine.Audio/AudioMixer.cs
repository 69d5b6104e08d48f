// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): exposed mixer parameters, kept by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>
    /// A mixer whose exposed parameters keep the values set on them. Nothing is heard.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>
        /// False when the parameter was never set.
        /// </summary>
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
