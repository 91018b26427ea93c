/*
 * Signature for receiving a message along with a fragment of response text, used by the DoOutput
 * field.
 */
namespace Ralnovex.Battery
{
    public delegate void delegateResponseOutput(RalnovexMessage msg, string response);
}
