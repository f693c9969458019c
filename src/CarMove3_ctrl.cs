using UnityEngine;

/// <summary>
/// The physics controller of a lane-race car: a car that follows a target point at a given speed
/// (<see cref="ICarInputFollower"/>) and reports its motion (<see cref="ICarPhysics"/>). The
/// follower controllers (CarMoveCartoon6Follower_ctrl, CarMoveCartoon8Follower_ctrl) are its
/// variants; the car master, the lane assist and the respawn find a car's physics by this type.
/// </summary>
public abstract class CarMove3_ctrl : MonoBehaviour
{
}
