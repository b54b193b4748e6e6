/*
 * Keeps one Accumulator for each blackout setting and for pixel counts and XLR presence, with
 * Clear putting all twelve back to fixed starting values.
 */
namespace JaldaLin
{
    public class BlackoutData
    {
        public Accumulator<int> Address; 
        public Accumulator<DmxPixels> Pixels; 
        public Accumulator<DmxTable> Table; 
        public Accumulator<DmxFailure> Failure; 
        public Accumulator<DmxStrobe> Strobe; 
        public Accumulator<DmxDimmerCurve> DimmerCurve;
        public Accumulator<DmxAcFailure> AcFailure;
        public Accumulator<int> Runtime;         public Accumulator<int> PixelCountQuarter;         public Accumulator<int> PixelCountHalf;         public Accumulator<int> PixelCountAll;         public Accumulator<bool> HasXlr;
        /// <summary>
        /// Address starts at -2, while the enum fields and Runtime start at -1 cast to their type,
        /// the three pixel counts at 1, and HasXlr at false.
        /// </summary>
        public void Clear()
        {
            Address = -2; 
            Pixels =  (DmxPixels)(-1); 
            Table =  (DmxTable)(-1); 
            Failure = (DmxFailure)(-1); 
            Strobe = (DmxStrobe)(-1); 
            DimmerCurve = (DmxDimmerCurve)(-1); 
            AcFailure = (DmxAcFailure)(-1); 
            Runtime = -1;
            HasXlr = false;
            PixelCountQuarter = 1;             PixelCountHalf = 1;             PixelCountAll = 1;
        }
    }
}
