/*
 * Declares an internal class with no members, importing the Jboy, uGameDB, uLink and uLobby
 * namespaces.
 */
using Jboy;
using uGameDB;
using uLink;
using uLobby;
using UnityEngine;

class PlayerManager 
{
}
