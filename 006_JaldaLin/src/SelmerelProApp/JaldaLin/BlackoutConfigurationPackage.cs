/*
 * Holds one optional value per blackout setting plus a name, with a check for whether any setting
 * is present.
 */
namespace JaldaLin
{
    public class BlackoutConfigPackage
    {

        public int? Address {get;set;}
        public DmxTable? Table {get;set;}
        public DmxPixels? Pixels {get;set;}
        public DmxStrobe? Strobe {get;set;}
        public DmxFailure? Failure {get;set;} = null;
        public DmxDimmerCurve? DimmerCurve {get;set;}
        public DmxAcFailure? AcFailure {get;set;}
        public int? Runtime {get;set;}
        public string Name {get;set;}
        /// <summary>
        /// Name is not checked here, so a package holding only a name still counts as empty.
        /// </summary>
        public bool IsEmpty() 
            => Address == null && Table == null && Pixels == null && Strobe == null && Failure == null && DimmerCurve == null && AcFailure == null && Runtime == null;
    }
}
