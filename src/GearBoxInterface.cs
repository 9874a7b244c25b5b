/*
 * A motor's driveshafts as a propeller sees them (SimMotor): the throttle position, the torque on a
 * shaft, and the shaft's RPM given the load the propeller puts on it.
 */
public interface GearBoxInterface
{
	float getThrotPos();
	float getTorque(float shaftIdNumber);
	float getDrifeshaftRPM(float shaftIdNumber, float rMI, float appliedTorque, float fdt);
}
