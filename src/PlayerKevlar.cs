/*
 * Holds the mesh and texture for one kevlar vest look.
 */
using UnityEngine;

public class PlayerKevlar : MonoBehaviour {

    public Mesh kevlarMesh;
    public Texture kevlarWrap;

}
