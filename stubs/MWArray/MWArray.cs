/*
 * Stand-in for the MATLAB Runtime's MWArray.dll, which no package registry serves: only the two
 * types that MainWindow's freqanalysis declaration names, so that the program builds.
 */
namespace MathWorks.MATLAB.NET.Arrays
{
    public class MWArray
    {
    }

    public class MWCharArray : MWArray
    {
    }
}
