/*
 * Contract for recording an exception with a note; FileLogger implements it.
 */
using System;

namespace UctoFoD
{
    public interface ILogger
    {
        void WriteLog(Exception ex, string note);
    }
}
