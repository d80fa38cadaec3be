/*
 * Modes a program can run in: console, service or watchdog.
 */
namespace Brisalia.Commons.Config
{
    public enum RunMode
    {
        Console,
        Service,
        Watchdog
    }
}
