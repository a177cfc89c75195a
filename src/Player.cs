/*
 * A named player record that registers uLink BitStream serialize and deserialize functions,
 * writing and reading only the name.
 */
using uLink;

public class Player
{
    public string name;

    public Player(string n)
    {
        name = n;
    }

    protected Player()
    {
    }

    static Player()
    {
        uLink.BitStreamCodec.Add<Player>(DeSerializePlayer, SerializePlayer);
    }

    public static void SerializePlayer(uLink.BitStream stream, object obj, params object[] args)
    {
        Player P = (Player)obj;

        stream.Write<string>(P.name);
    }

    public static object DeSerializePlayer(uLink.BitStream stream, params object[] args)
    {
        return new Player(){
            name = stream.Read<string>()
        };
    }
}
