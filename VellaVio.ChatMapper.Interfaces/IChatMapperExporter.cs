/*
 * A runnable command that also reports its author, description, title and version.
 */
namespace VellaVio.ChatMapper.Interfaces
{
    public interface IChatMapperExporter : IExecutableCommand {
        string Author { get; }
        string Description { get; }
        string Title { get; }
        string Version { get; }
    }
}
