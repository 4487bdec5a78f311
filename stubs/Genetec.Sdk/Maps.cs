// Stand-in for the host's SDK (Genetec.Sdk), which cannot be had: the interface of a control the
// host shows in its workspace (the alarm list tile).
namespace Genetec.Sdk.Maps
{
    public interface IWorkspaceMap
    {
        void Initialize(Workspace.Workspace workspace);

        void Update();
    }
}
