// Stand-in for an update package of the maker's update server, written from its caller,
// MeUpdater.Run, which calls the first method of ProcLib.proc with the magic number.
namespace ProcLib
{
    public class proc
    {
        public bool Run(string magicNumber)
        {
            return magicNumber == "aag9786";
        }
    }
}
