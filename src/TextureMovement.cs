using UnityEngine;

/// <summary>
/// Classe Responsvel de gerenciar a textura do oceano
/// </summary>
public class TextureMovement : MonoBehaviour {

    /// <summary>
    /// Velocidade da Horizontal da textura
    /// </summary>
    public float HorizontalSpeed = 0.9f;

    /// <summary>
    /// Velocidade vertical da textura
    /// </summary>
    public float VerticalSpeed = 0.9f;

    /// <summary>
    /// Metodo FixedUpdate
    /// </summary>
	void FixedUpdate () {

        //Altera a textura dinamicamente no eixo x e eixo y respectivaemnte a velocidade atribuida
        float verticalOffset = Time.time * VerticalSpeed;
        // Vertical offset is negated, so a positive VerticalSpeed scrolls the texture the other
        // way.
        float horizontalOffset = Time.time * HorizontalSpeed;
        // The speed is multiplied by total time rather than added up per step, so the offset
        // depends only on elapsed time and grows without bound.
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(horizontalOffset, -verticalOffset);
	}
}
