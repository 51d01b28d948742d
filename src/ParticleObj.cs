/*
 * Holds the plain state of one particle: position, start point, velocity, frame range, colour,
 * timing and optional text, with no behaviour.
 */
namespace Castlevania_OoS
{
public class ParticleObj
{
    public int type;
    public int frame;
    public int firstFrame;
    public int numFrames;
    public int x;
    public int y;
    public int startX;
    public int startY;
    public int velX;
    public int velY;
    public int color;
    public long startTime;
    public long lifeSpan;
    public string text;
}
}
