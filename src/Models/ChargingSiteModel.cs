/*
 * A charging site holds its ID and a list of charge points that starts empty, so callers can add
 * to it without a null check. Each ChargePoint carries an EVSE ID, plug numbers, state and last
 * update time.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace TorroRel.Models
{
    public class ChargingSite
    {
        public long Id { get; set; }
        public List<ChargePoint> ChargePoints { get; set; } = new();

        public ChargingSite(long _id)
        {
            Id = _id;
        }
    }

    public class ChargePoint : ObservableObject
    {
        public string EvseId { get; set; } = string.Empty;
        public int MaxPower { get; set; }
        public DateTime? LastUpdate { get; set; }
        public EvseState State { get; set; }
        public int[] Plugs { get; set; }

        public ChargePoint(string _evseId, int[] _plugType, DateTime? _lastUpdate, EvseState _state)
        {
            EvseId = _evseId;
            LastUpdate = _lastUpdate;
            State = _state;
            Plugs = _plugType;
        }
    }



}
