/*
 * Names the three connector flow directions, each with a second alias sharing its value.
 */
namespace SelveFen.Documents
{
    public enum RevitConnectorFlowDirection : byte
    {
        Bidirectional = 0,

        In,
        Out,

        BidirectionFlow = Bidirectional,
        InFlow = In,
        OutFlow = Out,
    }
}
