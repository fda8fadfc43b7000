/*
 * Numbers the worksharing states; WS_MAX, at 4, is one past the last real state.
 */
namespace Dalrafen.ModelStorage
{
    public enum WorksharingState
    {
        WS_Central = 0,
        WS_Local = 1,
        WS_InProgress = 2,
        WS_CreatedLocal = 3,
        WS_MAX = 4,
    }
}
