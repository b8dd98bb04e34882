/*
 * Maps a DateTime to another; IndexResultData applies it to stored file times.
 */
using System;

namespace dorlafen.Interfaces
{
    public interface ITimeConvertor
    {
        DateTime Convert(DateTime time);
    }
}
