/*
 * Exception type in the YoutubeExtractor namespace that carries only a message, passed to
 * Exception.
 */
using System;

namespace YoutubeExtractor
{
    public class AudioExtractionException : Exception
    {
        public AudioExtractionException(string message)
            : base(message)
        { }
    }
}
