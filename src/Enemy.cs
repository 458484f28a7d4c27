/*
 * Flashes an enemy's mesh red when hit. takenDamage starts a coroutine that waits one second,
 * subtracts 10 from hp, tints the material red for 0.3 seconds and then restores the colour saved
 * in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    private Material mt;
    private int hp = 100;
    private int maxHp = 100;
    private Color originalColor;
    private GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        mt = GetComponent<MeshRenderer>().material;
        originalColor = mt.color;
        player = GameObject.Find("Player");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void takenDamage()
    {

        StartCoroutine("changeColor");
    }
    IEnumerator changeColor()
    {
        yield return new WaitForSeconds(1);
        hp -= 10;
        mt.color = Color.red;
        yield return new WaitForSeconds(0.3f);
        mt.color = originalColor;
    }
}
