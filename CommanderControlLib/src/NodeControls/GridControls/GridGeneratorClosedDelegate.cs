/*
 * Declares a void callback type with no parameters, so a handler learns only that the event
 * happened.
 */
namespace CommanderControlLib.NodeControls.GridControls
{
    public delegate void GridGeneratorClosedDelegate();
}
