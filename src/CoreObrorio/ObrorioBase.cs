/*
 * Stores the logger given to each derived class in vgLog.
 */
using log4net;

namespace CoreObrorio
{
    public class ObrorioBase
    {
        internal ILog vgLog;
        public ObrorioBase(ILog piLog)
        {
            vgLog = piLog;
        }
    }
}
