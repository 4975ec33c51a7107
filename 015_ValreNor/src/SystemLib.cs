using System;

namespace ValreNor
{
    public static class SystemLib
    {
        /// <summary>
        /// Останавливает выполнение метода на указанное число микросекунд
        /// </summary>
        /// <param name="usec"></param>
        public static void Pause(UInt16 usec)
        {
            // Busy-waits and keeps the thread running. usec 1500 spins until 1.5 ms have passed by
            // DateTime.Now.
            DateTime st = DateTime.Now;
            DateTime en = st;
            Double msec = usec / 1000.0;
            while ((en - st).TotalMilliseconds < msec)
                en = DateTime.Now;
        }
    }
}
