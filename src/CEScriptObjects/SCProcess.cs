/*
 * Gives scripts the process id, copied once by Initialize and zero before that.
 */
using CECommon.Interfaces;

namespace CEScriptObjects
{
    public class SCProcess
    {
        public int ProcessId { get; private set; }

        public void Initialize(IDocumentProcess docProcess)
        {
            ProcessId = docProcess.ProcessId;
        }
    }
}
