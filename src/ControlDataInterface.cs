/*
 * A source of control values that other parts find by name and type and read by channel
 * (SimPart and PhysicsPart).
 */
public interface ControlDataInterface
{
	string name { get; set; }
	string type { get; set; }
	float getControlData(float channel);
}
