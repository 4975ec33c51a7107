sin(t)+random(10)/2
