/* Stands in for two outside programs that only have to be running: the watchdog
 * UnityWatchdog2.exe (Program.EnableWatchdog starts it, DisableWatchdog kills it by process name)
 * and the Splashtop Streamer's server SRServer.exe (Splashtop.RestartSplashtop kills and starts it
 * by name). A native program, so that its process name is its file name (a Mono-run .exe is named
 * "mono-sgen"). It waits until it is killed. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
