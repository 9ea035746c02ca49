/*
 * Namespaces that some scripts import but take nothing from.
 */
namespace CubeConst { }
namespace gov.lorvavex.sylaria.dalterex.DIG { }
namespace ElterenPlatformerStuff { }
