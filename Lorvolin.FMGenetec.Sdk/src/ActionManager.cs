namespace Lorvolin.FMGenetec.Sdk
{
    /// <summary>
    /// Manager of the engine's actions; no action is called yet.
    /// </summary>
    public class ActionManager
    {
    }
}
