namespace Selvinex.Wrapping
{
    public struct Mu3slRelativeAdjustments
    {
        public double CosineGain;
        public double SineOffset;
        public double CosineOffset;
        public double Phase;
    }
}
