/// <summary>
/// A visual effect that a power starts and stops (launch, body, hit, inhibit and car effects).
/// </summary>
public interface IVFXPlayable
{
    void PlayVFX();
    void StopVFX();
}
