/*
 * Base class that keeps an IProbeCPUInterface in a protected field for subclasses; the
 * parameterless constructor leaves it null.
 */
using Intel.GALDETRO.Services.ProbeCPU;

namespace Intel.GALDETRO.Services.Jtag
{
    public class ProbeBase
    {
        protected IProbeCPUInterface probeInterface;

        public ProbeBase() { }

        public ProbeBase(IProbeCPUInterface probeInterface)
        {
            this.probeInterface = probeInterface;
        }
    }
}
