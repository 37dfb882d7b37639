/*
 * Names the restart, system restart, shutdown and exit actions a request can carry.
 */
namespace Unity.Classes
{
    public enum ServiceRequest {
        RESTART,
        SYS_RESTART,
        SYS_SHUTDOWN,
        EXIT
    }
}
