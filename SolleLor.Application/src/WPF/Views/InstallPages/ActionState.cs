/*
 * Lists five action states, Ready through Finished, numbered zero to four.
 */
namespace SolleLor.Application.WPF.Views.InstallPages
{
    public enum ActionState
    {
        Ready,
        InProgress,
        Cancelled,
        Failed,
        Finished
    }
}
