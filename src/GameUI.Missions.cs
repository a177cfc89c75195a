using UnityEngine;

public partial class GameUI
{
}
