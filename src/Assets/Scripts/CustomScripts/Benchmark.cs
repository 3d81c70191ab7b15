using UnityEngine;
using System.Collections;

public class Benchmark : MonoBehaviour {

	public static Benchmark main;
	float precisionMultiplier;

   public float calculationInterval = 2;
   float nextCalculation = 2; // only start calculating at 2 seconds in

   public int outputDecimalPlaces = 2; // default, 2 decimal places

   static Hashtable timers = new Hashtable();
   static Hashtable results = new Hashtable();
   
   void Awake () {
      main = this;
      precisionMultiplier = Mathf.Pow( 10, outputDecimalPlaces );
   }
   
   // Initial marker for the stopwatch.
   public static void Begin ( object key ) {
       if ( main.enabled ) {
         timers[ key ] = Time.realtimeSinceStartup;
      }
   }
 
   // Called each time you want to record a "lap" in the benchmark.
   // Passing strings as the key would be better for identifying what
   // was nominated or key. but might cause garbage problems.
   public static void End ( string key ) {
      // Only record if enabled.
      if ( main.enabled ) {
         ArrayList list = (ArrayList) results[ key ];
         if ( list == null ) {
            // 20 arbitrary, assuming you'll have at least 20 passes through a long test or game.
            // Adjust to suit (Hint: if you want faster performance, set as much as you can.)
            list = new ArrayList( 20 );
            results[ key ] = list;
         }
         object timer = timers[ key ];
         if( timer != null )
            list.Add( Time.realtimeSinceStartup - (float) timer );
      }
      // Personal recommendation: Keeping Begin and End calls in client code all the time is 
      // no problem, when you disable benchmarking you'll get very little overhead.
   }

   // LateUpdate gives all Update cycles a chance to call End.
   public void LateUpdate(){
      // show results every interval
      if( Time.realtimeSinceStartup > nextCalculation ) {
         nextCalculation += calculationInterval;  
         
         float prevNextCalc = Time.realtimeSinceStartup;
         
         Debug.Log( "=== Benchmark Output ===" );
         foreach ( string key in results.Keys ) {   
            ArrayList list = (ArrayList) results[ key ];

            // optimisation: Don't bother doing results for values with no counts.
            if( list.Count > 0 ) {
                              
               float minimum = Mathf.Infinity;
               float maximum = 0;
               float average = 0;
               foreach( float entry in list ) {
                  average += entry;
                  if( entry < minimum ) {
                     minimum = entry;
                  }
                  if( entry > maximum ) {
                     maximum = entry;
                  }
               }
               
               // converting values to milliseconds
               Debug.Log( "=== " + key + "> min: " +  FormatFloat( minimum * 1000 ) + "   max: " + FormatFloat( maximum * 1000 ) + "   avg: " + FormatFloat( ( average / list.Count ) * 1000 )  );       
            }
            list.Clear(); // restart for next bench interval.

         }
         
         Debug.Log( "=== Output Time: " + ( FormatFloat ( (Time.realtimeSinceStartup - prevNextCalc)*1000) ) );
         Debug.Log( "=== === === === ===" );

      }
   }
   
   // simple number formatting for console log
   float FormatFloat( float num ){
      return Mathf.Round( num * precisionMultiplier ) / precisionMultiplier;
   }
   
   
}
