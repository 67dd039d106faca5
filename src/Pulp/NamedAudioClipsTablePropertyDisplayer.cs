/*
 * Base for components that react to the table shown by a NamedAudioClipsTableDisplayer.
 */
namespace Pulp
{
    public abstract class NamedAudioClipsTablePropertyDisplayer :
    PropertyDisplayer<NamedAudioClipsTable, NamedAudioClipsTableEvent, NamedAudioClipsTableDisplayer>
    { }
}
