using System.Windows;

using Genetec.Sdk.Workspace;

namespace Lorvolin.FMGenetec.Sdk.Workspace
{
}
