using System;

namespace MinLMProcessor
{
    public class LMProcessor
    {
        [Serializable]
        public class ProcessingParams
        {
        }
    }
}
