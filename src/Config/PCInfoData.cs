/*
 * Plain record of the unit id, MAC and resolution that PCInfo saves.
 */
namespace Unity.Config
{
    class PCInfoData
    {
        public string mac { get; set; }

        public string resolution { get; set; }

        public int unitID { get; set; }
    }
}
