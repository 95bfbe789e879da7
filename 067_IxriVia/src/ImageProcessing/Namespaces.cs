// IncreaseLocalContrastOperation imports these two namespaces of the library; none of its
// types are used there, so they are declared here and hold nothing.
namespace IxriVia.ImageProcessing.Filter
{
}

namespace IxriVia.ImageProcessing.Parallelization
{
}
