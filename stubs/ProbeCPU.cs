// Stand-in for the probe CPU interface that the library's caller hands to DalDevice; no member of
// it is called.
namespace Intel.GALDETRO.Services.ProbeCPU
{
    public interface IProbeCPUInterface
    {
    }
}
