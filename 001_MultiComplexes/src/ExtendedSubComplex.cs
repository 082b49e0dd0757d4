/*
 * Lists the sub-complex kinds that multi-complex lookups accept. Zone and layer sub-complex values
 * are cast to it to pick tiles and geomorphs.
 */
namespace MultiComplexes
{
    public enum ExtendedSubComplex
    {
        DigSite,
        Refinery,
        Storage,
        DataCenter,
        Lab,
        All,
        Floodways,
        Mining_Reactor,
        Tech_Reactor,
        PlugTransition_MiningTech,
        PlugTransition_MiningService,
        PlugTransition_TechMining,
        PlugTransition_TechService,
        PlugTransition_ServiceMining,
        PlugTransition_ServiceTech,
    }
}
