/*
 * Contract with two parameterless operations, one to shut down and one to restart.
 */
namespace BRIVATIA.Bend.Admin;
public interface IShutdownProvider
{
    void Shutdown();
    void Restart();
}
