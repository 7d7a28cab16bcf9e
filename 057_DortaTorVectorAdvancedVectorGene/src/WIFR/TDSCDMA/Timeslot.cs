/*
 * A timeslot's link direction, "D" by default, and its user list, which starts with user 0.
 */
using System.Collections.Generic;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA
{
    class Timeslot
    {
        public List<User> Users { get; set; } = new List<User>();
        public string Direction { get; set; } = "D";
        public Timeslot()
        {
            Users.Add(new User(0));
        }
    }
}
