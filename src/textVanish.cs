/*
 * After a 0.75 s delay, eases the object toward finalLocation, holds it once within 0.5 units for
 * timer seconds, then moves it back toward where it started.
 */
using UnityEngine;
public class textVanish : MonoBehaviour
{
    public Vector3 finalLocation;
    public float speed;
    public float timer;
    float startTimer;
    Vector3 startLocation;
    private SpriteRenderer renderer;

    private bool loading;
    void Start()
    {
        renderer = transform.GetComponent<SpriteRenderer>();
        startLocation = transform.position;
        startTimer = -1;
        Invoke("set_load", 0.75f);

    }

    public void set_load()
    {
        loading = true;
    }

    void Update()
    {
        if(loading)
        {
            // startTimer of -1 marks that the hold hasn't begun; Time.time is never negative, so
            // once a time is recorded only the last branch can run, after timer seconds.
            if(Vector3.Distance(transform.position, finalLocation) < 0.5f && startTimer == -1)
            {
                startTimer = Time.time;
            }
            else if(startTimer == -1)
            {
                transform.position = Vector3.Lerp(transform.position, finalLocation, speed * Time.deltaTime);
            }
            else if(startTimer + timer < Time.time)
            {
                transform.position = Vector3.MoveTowards(transform.position, startLocation, speed*0.15f);       
            }
        }
        
    }
}
