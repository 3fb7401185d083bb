/*
 * A command run with any number of arguments that returns a bool result.
 */
namespace VellaVio.ChatMapper.Interfaces
{
    public interface IExecutableCommand
    {
        bool Run(params object[] args);
    }
}
