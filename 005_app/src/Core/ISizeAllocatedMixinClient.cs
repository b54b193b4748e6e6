/*
 * Contract for a client that gets size allocation callbacks and exposes its width and height.
 */
namespace JaldaLin
{
    public interface ISizeAllocatedMixinClient
    {
        void OnSizeAllocatedMixin(double width, double height);

        double Width { get; }

        double Height { get; }
    }
}
