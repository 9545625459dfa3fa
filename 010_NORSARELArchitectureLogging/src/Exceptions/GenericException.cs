using System;

namespace NORSAREL.Exceptions
{
    /// <summary>
    /// An error of the NORSAREL libraries that no more specific exception type describes.
    /// </summary>
    [Serializable]
    public class GenericException : Exception
    {
        public GenericException(string message)
            : base(message)
        {
        }
    }
}
