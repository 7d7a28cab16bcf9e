/*
 * One timeslot user: its code number and modulation, which is QPSK by default.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA
{
    class User
    {
        public int Number { get; set; }
        public string Modulation { get; set; } = "QPSK";
        public User(int number)
        {
            Number = number;
        }
    }
}
