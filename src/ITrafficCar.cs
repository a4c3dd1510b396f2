// A car the traffic generator spawns and releases
public interface ITrafficCar
{
    TrafficGenerator trafficGenerator { get; set; }

    Car GetCar();
    AICollisionListener GetCollisionListener();
    PresetsPreferences.PresetType.Type GetPresetType();
}
